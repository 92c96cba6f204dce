/*
 * Replays recorded parts like a timed script, but spawns at most one due record per
 * StrategyUpdate, so records due together come out on consecutive frames. The clock starts on the
 * first update with a non-null record, and autoRepeat restarts it once the list is exhausted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Generation strategy which spawns parts by the recording
/// </summary>
[CreateAssetMenu(fileName = "PrescriptedStrategy", menuName = "Beldera/Terrain strategy/PrescriptedStrategy")]
public class PrescriptedStrategy : GeneratorStrategy
{
    [SerializeField]
    public List<TerrainRecorder.Record> record;
    public bool started = false;
    public float startedTime;
    public bool autoRepeat;
    public int next = 0;

    public override void newPart() { }

    /// <summary>
    /// Reset all variables
    /// </summary>
    [AdvancedInspector.Inspect]
    public void reset()
    {
        // Because started is cleared, the next StrategyUpdate overwrites this startedTime with its
        // own time.
        this.startedTime = Time.timeSinceLevelLoad;
        this.next = 0;
        this.started = false;
    }


    public override void StrategyUpdate()
    {
        if (record != null)
        {
            if (!started)
            {
                started = true;
                startedTime = Time.timeSinceLevelLoad;
            }
            if (next < record.Count)
            {
                // Strict less-than: a record with time 0 waits until some time has elapsed, so it
                // never spawns on the frame the clock starts.
                if (record[next].time < Time.timeSinceLevelLoad - startedTime)
                {
                    TerrainRecorder.Record r = record[next];
                    terrain.generatePart(Parts.Instance.getPart(r.cubeId), r.cubeRotation, r.cubePosition);
                    next++;
                }
            }
            else if (autoRepeat)
            {
                startedTime = Time.timeSinceLevelLoad;
                next = 0;
            }
        }
    }
}

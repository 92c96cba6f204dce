/*
 * Replays recorded parts against a clock that starts on the first update with a non-null record.
 * next indexes the first record not yet spawned; once all are spawned, autoRepeat restarts the
 * clock and the index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Generation strategy which spawns parts by the recording
/// </summary>
[CreateAssetMenu(fileName = "PlaybackStrategy", menuName = "Beldera/Terrain strategy/PlaybackStrategy")]
public class PlaybackStrategy : GeneratorStrategy
{

    public List<TerrainRecorder.Record> record;
    public bool started = false;
    public float startedTime;
    public bool autoRepeat;
    public int next = 0;

    public override void newPart() { }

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
                // Spawns every record due by now, so a slow frame can spawn several at once; the
                // scan halts at the first record not yet due, even if later ones in the list are
                // earlier.
                while (next < record.Count && record[next].time < Time.timeSinceLevelLoad - startedTime)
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

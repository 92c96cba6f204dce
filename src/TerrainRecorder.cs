/*
 * Collects cube placements into a shared static list and can replay them. startRecord sets the
 * flag and starts a new list, and record stays null until it runs. addRecord appends only while
 * GlobalReplay is in its Recording state, stamping each entry with GlobalReplay.time. playback
 * gives the list to a new PlaybackStrategy on the level terrain.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

public static class TerrainRecorder
{
    [SerializeField] public static List<Record> record = null;

    private static bool recording;
    private static float recordStartTime;

    private static bool isRecording()
    {
        return recording;
    }

    private static bool isNotRecording()
    {
        return !recording;
    }

    /// <summary>
    /// The inspector shows this button only while no recording is running, and shows end only while
    /// one is.
    /// </summary>
    [Inspect(nameof(isNotRecording))]
    public static void startRecord()
    {
        recording = true;
        recordStartTime = Time.timeSinceLevelLoad;
        record = new List<Record>();
    }

    [Inspect(nameof(isRecording))]
    public static void end()
    {
        recording = false;
    }

    [Inspect]
    public static void playback()
    {
        var playbackStrategy = ScriptableObject.CreateInstance<PlaybackStrategy>();
        Level.Instance.terrain.setStrategy(playbackStrategy);
        // The strategy gets the same list object, not a copy, so entries appended later are
        // visible to it.
        playbackStrategy.record = record;
    }

    /***
     * Record the actions during the playingphase
     */
    public static void addRecord(int cubeId, int cubeRotation, int cubePosition)
    {
        if (GlobalReplay.Instance.state == GlobalReplay.State.Recording)
        {
            record.Add(new Record(GlobalReplay.time, cubeId, cubeRotation, cubePosition));
        }
    }


    /**
     * Record Class to record the track
     */
    [System.Serializable]
    public class Record
    {
        public float time;
        public int cubeId;
        public int cubeRotation;
        public int cubePosition;

        public Record(float time, int cubeId, int cubeRotation, int cubePosition)
        {
            this.time = time;
            this.cubePosition = cubePosition;
            this.cubeRotation = cubeRotation;
            this.cubeId = cubeId;
        }

        public Record()
        {
        }

        /// <summary>
        /// Shows only the cube id and position; time and rotation are left out.
        /// </summary>
        public override string ToString()
        {
            return cubeId + " | pos: " + cubePosition;
        }
    }
}

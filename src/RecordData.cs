using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;
using System;
using Gesturator;

/// <summary>
/// This is a scripted object for any level the replay of which I wanted to pass to someone for informational purposes for direct upgrading.
/// </summary>
[CreateAssetMenu( fileName = "PlaybackSetup", menuName = "Beldera/Record/Playback footage")]
public class RecordData : ScriptableObject {

    [SerializeField]
	public Gesturator.Record[] gesturator;

    [SerializeField]
    [Collection(MaxDisplayedItems = 300)]
    public List<TerrainRecorder.Record>  terrain;
    [SerializeField]
    public CameraChange[] cameras;
    [SerializeField]
    public TerrainModeChange[] terrainMode;

    public TerrainState initTerrain;
    public MotionControlData initMotionControl;
    public TransformData initPlayerTransform;
    public float duration;

    public int initAnimhash;
    public float initAnimTime;

}

[Serializable]
public class CameraChange : IChanges
{
    public CameraSetup cam;
    public float time;

    public float speed;
    public float Time { get { return time; } }
}


/// <summary>
/// a data used to change the terrain mode - this is the only one which does it
/// </summary>
[Serializable]
public class TerrainModeChange : IChanges
{
    public bool upside;
    public float time;
    public float Time { get { return time; } }
}

public class TerrainModeChanger : AbstractReplayChanger<TerrainModeChange>
{
    /// <summary>
    /// Set in Awake to the latest instance, so only one changer is expected per scene.
    /// </summary>
    public static TerrainModeChanger instance;
    TerrainGenerator generator;

    public void Awake()
    {
        instance = this;
    }

    public override void StartReplay(TerrainModeChange[] data)
    {
        // Restarts playback from the first change with the timer at zero and re-enables the
        // component.
        changes = data;
        counter = 0;
        timer = 0;
        enabled = true;

        // Taken at replay start, so Level.Instance must already exist when replay begins.
        generator = Level.Instance.terrain;
    }

    protected override void SetState(TerrainModeChange data)
    {
        // The upside flag on the generator is the only state this changer applies.
        generator.upside = data.upside;
    }
}

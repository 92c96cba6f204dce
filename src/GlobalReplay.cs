/*
 * Records a play session and replays it on a second motion control. StartRecord snapshots the
 * terrain, motion data, player transform and animator state, and starts the terrain and gesture
 * recorders. StopRecord then gathers their output and the duration into actualRecord. Replay
 * restores the snapshots on replayMc, feeds the recorded terrain through a playback strategy and
 * hands gesture, camera and terrain-mode data to optional helpers. Update drives the State field:
 * it tracks elapsed time while recording, ends the replay once the recorded duration has passed,
 * and turns the component off whenever the state is Disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalReplay : Singleton<GlobalReplay>
{
    public enum State
    {
        Disabled,
        Recording, 
        Replaying
    }
    public MotionControl recordMc;
    public MotionControl replayMc;
    public Animator replayAnimator;
    public AudioSource soundToReset;
    public RecordData actualRecord;
    RecordData actualPlay;
    /// <summary>
    /// Static clock: startTime is the moment recording began, and time holds the seconds elapsed
    /// since then while Recording.
    /// </summary>
    public static float startTime = 0;
    public static float endTime = 0;
    public static float time = 0;
    public float replayTime = 0;
    public GestureReplay gestureReplay;
    public CameraChanger cameraChanger;
    public TerrainModeChanger terrainModeChanger; 
    public bool autoStart = false;
    MotionParam.Value lastVal;
    public State state;
	void Start () {
        if (autoStart)
        {
            Replay();
        }
    }
    /// <summary>
    /// Stops any ongoing recording first, so the returned record has its terrain, gesture and
    /// duration filled in.
    /// </summary>
    public RecordData getLastRecord()
    {
        if(state == State.Recording)
        {
            StopRecord();
        }
        return actualRecord;
    }
    [AdvancedInspector.Inspect]
    public void StartRecord()
    {
        recordMc = Level.Instance.player.GetComponent<MotionControl>();
        actualRecord = new RecordData();
        Gesturator.GesturatorRecorder.start();
        TerrainRecorder.startRecord();
        // A fresh history list, so the recording starts with empty motion parameter history.
        recordMc.mp.history = new List<MotionParam.Value>();
        actualRecord.initTerrain = Level.Instance.terrain.getTerrainState();
        actualRecord.initMotionControl = recordMc.data;
        actualRecord.initPlayerTransform = TransformData.store(Level.Instance.player.transform);
        var anim = recordMc.GetComponent<Animator>();
        actualRecord.initAnimhash = anim.GetCurrentAnimatorStateInfo(0).shortNameHash;
        actualRecord.initAnimTime = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
        // Both the duration in StopRecord and time in Update are measured from this level-load
        // timestamp.
        startTime = Time.timeSinceLevelLoad;
        enabled = true;
        state = State.Recording;
    }
    [AdvancedInspector.Inspect]
    public void StopRecord()
    {
        actualRecord.terrain = TerrainRecorder.record;
        actualRecord.gesturator = Gesturator.GesturatorRecorder.get();
        actualRecord.duration = Time.timeSinceLevelLoad - startTime;
        // Update sees Disabled on the next frame and turns the component off.
        state = State.Disabled;
    }
    public void Update()
    {
        if(state == State.Disabled)
        {
            enabled = false;
            return;
        }
        if(state == State.Recording)
        {
            time = Time.timeSinceLevelLoad - startTime;
        }
        else
        {
            // Replay ends on the first frame where the accumulated time exceeds the recorded
            // duration.
            replayTime += Time.deltaTime;
            if(replayTime > actualPlay.duration)
            {
                state = State.Disabled;
            }
        }
    }
    [AdvancedInspector.Inspect]
    public void Replay()
    {

        if(state == State.Recording)
        {
            StopRecord();
        }
        Replay(actualRecord);
    }
    public void Replay(RecordData rec)
    {
        if(replayMc != null)
        {
            if(TutorialManager.instance != null)
            {
                TutorialManager.instance.enabled = false;
            }
            if (rec.initTerrain != null)
            {
                Level.Instance.terrain.restoreTerrainState(rec.initTerrain);
            }
            else
            {
                Level.Instance.terrain.resetTerrain();
            }
            var strategy = ScriptableObject.CreateInstance<PlaybackStrategy>();
            Level.Instance.terrain.setStrategy(strategy);
            Level.Instance.terrain.generate = true;
            // A new list, so whatever the strategy does to its list leaves rec.terrain untouched
            // for later replays.
            strategy.record = new List<TerrainRecorder.Record>(rec.terrain);
            rec.initPlayerTransform.restore(replayMc.gameObject.transform);
            replayMc.data = rec.initMotionControl;
            // Toggling enabled runs the component's OnDisable and OnEnable after its data has been
            // replaced.
            replayMc.enabled = false;
            replayMc.enabled = true;
            replayAnimator = replayMc.GetComponent<Animator>();
            // A zero fade on layer 0 jumps straight to the recorded state at its recorded
            // normalized time.
            replayAnimator.CrossFade(rec.initAnimhash, 0, 0, rec.initAnimTime);
            replayTime = 0;
            if (gestureReplay != null)
            {
                gestureReplay.StartReplay(rec.gesturator);
            }
            if (cameraChanger != null)
            {
                cameraChanger.StartReplay(rec.cameras);
            }
            if (terrainModeChanger != null)
            {
                terrainModeChanger.StartReplay(rec.terrainMode);
            }
            actualPlay = rec;
            lastVal = null;
            state = State.Replaying;
            enabled = true;
            if(soundToReset != null)
            {
                soundToReset.time = 0;
            }
        }
        else
        {
            // Without replayMc nothing is restored and the state is left unchanged.
            Debug.LogWarningFormat("<b>Replay:</b> Set motion control to replay!");
        }
    }
}

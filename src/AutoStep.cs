/*
 * State behaviour that, while the character stands nearly still at a correct angle, compares its
 * position within the current step with predicted terrain heights and with falling parts in the
 * neighbouring steps. Standing too far forward sets universal1; standing too far back sets
 * isRunning, and a delayed reset stops it after forwardStepTime. Steps are throttled by
 * minTimeBetweenSteps, and reset clears the running flag, speed and both triggers only when a step
 * was set.
 */
using UnityEngine;
using Beldera;

public class AutoStep : StateMachineBehaviour
{
    bool inited;
    bool tooFront;
    bool tooBack;
    public float minTimeBetweenSteps = 0.3f;
    public float forwardStepTime = 0.25f;
    float lastStep;
    MotionControl mc;
    public float tresholdBack = 0.2f;
    public float tresholdFront = 0.2f;
    int circleSteps;
    TerrainGenerator terrain;
    PredictionCircleTerrainScanner ts;
    bool setted;
    void init(Animator animator)
    {
        mc = animator.GetComponent<MotionControl>();
        terrain = Level.Instance.terrain;
        ts = mc.terrain;
        inited = true;
    }
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!inited)
            init(animator);
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Both triggers are cleared during transitions so that a pending step trigger does not
        // carry over.
        if (animator.IsInTransition(0))
        {
            mc.mp.ResetTrigger(mc.mp.universal1);
            mc.mp.ResetTrigger(mc.mp.universal2);
            return;
        }
        if (mc == null)
            return;
        if (!inited)
            init(animator);
        // Neighbour steps are one step against and along the facing direction, wrapped by
        // normalizeStep.
        int rearStep = CollisionResolver.normalizeStep(-(int)mc.direction + mc.stepCorrected);
        int frontStep = CollisionResolver.normalizeStep((int)mc.direction + mc.stepCorrected);
        var rearFalls = terrain.activeColumns.activeFallings[rearStep];
        var frontFalls = terrain.activeColumns.activeFallings[frontStep];
        var currentFalls = terrain.activeColumns.activeFallings[mc.stepCorrected];
        if (mc.correctAngle)
        {
            // Requires speed below 0.05 and at least minTimeBetweenSteps (0.3 s by default) since
            // the last step.
            if (!animator.IsInTransition(0) && mc.speed < 0.05f && lastStep + minTimeBetweenSteps < Time.timeSinceLevelLoad)
            {
                // Proceeds when no gesture is being drawn and the gesture value is below 1, or
                // whenever any of the three steps holds falling entries.
                if ((!mc.mp.GetBool(mc.mp.drawingGesture) && mc.mp.GetInteger(mc.mp.gesture) < 1) || (currentFalls != null || rearFalls != null || frontFalls != null))
                {
                    // Too far forward: the next predicted height is lower or a part falls only
                    // ahead, with stepPosition above 1 - tresholdFront (0.8 by default); or a part
                    // is here, none behind, the character is in the first half and the last
                    // predicted height equals the current one.
                    tooFront = ((ts.localPredictedTerrain[1] < ts.localPredictedTerrain[0]) || (frontFalls != null && currentFalls == null)) && mc.stepPosition > 1 - tresholdFront || (currentFalls != null && rearFalls == null && mc.stepPosition < 0.5f && ts.localPredictedTerrain[ts.predictedTerrain.Length - 1] == ts.localPredictedTerrain[0]);
                    // Too far back mirrors this: the last predicted entry is lower or a part falls
                    // only behind, with stepPosition under tresholdBack; or a part is here, none
                    // ahead, in the second half, with the next height equal to the current one.
                    tooBack = ((ts.localPredictedTerrain[ts.predictedTerrain.Length - 1] < ts.localPredictedTerrain[0]) || (currentFalls == null && rearFalls != null)) && mc.stepPosition < tresholdBack || (currentFalls != null && frontFalls == null && mc.stepPosition > 0.5f && ts.localPredictedTerrain[0] == ts.localPredictedTerrain[1]);
                    if (tooFront)
                    {
                        mc.mp.SetTrigger(mc.mp.universal1);
                        lastStep = Time.timeSinceLevelLoad;
                        setted = true;
                    }
                    else if (tooBack)
                    {
                        mc.isRunning = true;
                        setted = true;
                        // The run is ended by reset after forwardStepTime of real time.
                        Invoker.InvokeDelayed(reset, forwardStepTime, TimeType.RealTime);
                        lastStep = Time.timeSinceLevelLoad;
                    }
                }
                else if (setted && animator.IsInTransition(0))
                {
                    reset();
                }
            }
        }
        else if (setted && animator.IsInTransition(0))
        {
            reset();
        }
    }
    void reset()
    {
        if (setted)
        {
            setted = false;
            mc.isRunning = false;
            mc.setSpeed(0);
            mc.mp.ResetTrigger(mc.mp.universal1);
            mc.mp.ResetTrigger(mc.mp.universal2);
        }
    }
}

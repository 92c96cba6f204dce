/*
 * Holds a chosen bone at the edge of the falling part in the step ahead during a normalised time
 * window of its state. On entry it takes that step's first handler and the part height at the edge
 * facing the character. In OnStateMove, inside the window, it disables normal movement and places
 * the transform so that the bone sits at an offset from that edge. Before the window it records
 * the gravity flag; after the window it restores gravity and movement and drops the handler. Exit
 * also re-enables movement.
 */
using UnityEngine;

public class FollorNearPart : StateMachineBehaviour
{
    public float normalisedTimeStart;
    public float normalisedTimeEnd;
    public HumanBodyBones target;
    public Vector3 offset;
    MotionControl mc;
    TerrainGenerator terrain;
    PredictionCircleTerrainScanner ts;
    PointCollisionController controller;
    bool inited;
    float lastCall;
    PartHandler currentHandler;
    float heightOffset;
    Transform bone;
    int step;
    bool originalGravity;
    float lastPos;
    int parameter = Animator.StringToHash("drawingGesture");
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Component and bone lookups run only once per behaviour instance.
        if(!inited)
        {
            mc = animator.GetComponent<MotionControl>();
            terrain = Level.Instance.terrain;
            ts = mc.terrain;
            controller = mc.controller;
            bone = animator.GetBoneTransform(target);
            inited = true;
        }
        step = CollisionResolver.normalizeStep(mc.stepCorrected + (int)mc.direction);
        currentHandler = terrain.activeColumns.activeFallings[step].Peek();
        if (currentHandler != null)
            heightOffset = mc.direction == MotionControl.Direction.Left ? currentHandler.part.heights[currentHandler.rotation][0] : currentHandler.part.heights[currentHandler.rotation][currentHandler.part.heights[currentHandler.rotation].Length - 1];

    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        mc.disableMove = false;
    }
    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (currentHandler != null)
        {
            if (stateInfo.normalizedTime > normalisedTimeStart && stateInfo.normalizedTime < normalisedTimeEnd)
            {
                if (bone != null)
                {
                    mc.disableMove = true;
                    // The horizontal position is the step value plus offset.x turned into an angle
                    // along the facing direction; the height adds the part's current y, so the
                    // target follows the part while it falls.
                    Vector3 wPos = CollisionResolver.toWorldPos(step + (int)mc.direction * offset.x * CollisionResolver.lengthToAngle, currentHandler.transform.position.y + heightOffset + offset.y);
                    // Subtracts the bone's position in the transform's local space so that the
                    // bone lands on wPos.
                    mc.transform.position = wPos - mc.transform.InverseTransformPoint(bone.position);
                    Debug.DrawLine(wPos, wPos + Vector3.up, Color.yellow);
                }
            }
            else if (stateInfo.normalizedTime < normalisedTimeStart)
            {
                // Recorded on every frame before the window, so the value just before the window
                // is the one restored.
                originalGravity = mc.gravity;
            }
            else if (stateInfo.normalizedTime > normalisedTimeEnd)
            {
                mc.gravity = originalGravity;
                mc.disableMove = false;
                currentHandler = null;
            }
            if (currentHandler != null)
                lastPos = currentHandler.transform.position.y;
        }
    }
}

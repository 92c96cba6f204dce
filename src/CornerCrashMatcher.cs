/*
 * On entering its state, computes a world point a set distance past a corner step reported by
 * CornerCrashChecker, gives MotionControl an Alignator for that point, and derives the speed that
 * would carry the bone there in transitionDuration. While the state is still transitioning and
 * before MatchTarget takes over, OnStateIK overrides the character's movement to push the bone
 * toward the point. Exit, or any failed condition, turns the override off until the next entry.
 */
using UnityEngine;

public class CornerCrashMatcher : StateMachineBehaviour
{
    CornerCrashChecker checker;
    MotionControl mc;
    public float distanceFromCorner;
    public float boneYOffset = 0.1f;
    public Type type;
    public AvatarTarget target;
    public float transitionDuration = 0.2f;
    public float time;
    Transform bone;
    private float speed;
    public float speedMultiplier = 1;
    private Vector3 lastPositionFromRoot = Vector3.zero;
    private Vector3 endPos;
    private bool aligned;
    public float actualDuration;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        checker = animator.GetComponent<CornerCrashChecker>();
        mc = animator.GetComponent<MotionControl>();
        endPos = Vector3.zero;

        // CrashUp measures distanceFromCorner from stepUp along the facing direction; CrashDown
        // starts at stepDown and adds one more unit; both use the predicted height at stepUp.
        if (type == Type.CrashUp)
            endPos = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(checker.stepUp) + (int)mc.direction * distanceFromCorner * CollisionResolver.lengthToAngle, mc.terrain.predictedTerrain[checker.stepUp]);
        else
            endPos = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(checker.stepDown) + (int)mc.direction * (distanceFromCorner + 1) * CollisionResolver.lengthToAngle, mc.terrain.predictedTerrain[checker.stepUp]);
        bone = animator.GetBoneTransform(PointCollisionController.IKConverter.toBodyBone(target));
        // Units per second: a bone 0.4 away with a 0.2 s transition gives 2.
        speed = Vector3.Distance(endPos + Vector3.up * boneYOffset, bone.position) / transitionDuration;
        actualDuration = transitionDuration;
        // Full position mask with a duration of time seconds; the Alignator matches at once unless
        // the animator is in a transition.
        Alignator alignData = new Alignator(endPos, target, time, mc, Vector3.one);
        mc.alignData = alignData;
        aligned = false;
        // The bone's offset from the root is kept so each frame can cancel the animation's own
        // bone motion.
        lastPositionFromRoot = bone.position - mc.plTrans.position;
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        aligned = true;
        mc.overrideMove = false;
    }
    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Counts down from transitionDuration on each IK pass.
        actualDuration -= Time.deltaTime;
        // Override only before matching starts, while transitioning and for at most
        // transitionDuration; once aligned it stays off until the next entry.
        if (!animator.isMatchingTarget && !aligned && actualDuration > 0 && animator.IsInTransition(0))
        {
            Vector3 positionFromRoot = bone.position - mc.plTrans.position;
            // Step toward the target plus the reversed change in the bone's offset from the root:
            // if the bone slid 0.01 forward relative to the root, the root is pulled back 0.01.
            mc.overridedDeltaPosition = (((endPos + Vector3.up * boneYOffset) - bone.position).normalized * speed * speedMultiplier * Time.deltaTime) + lastPositionFromRoot - positionFromRoot;
            mc.overrideMove = true;
            lastPositionFromRoot = positionFromRoot;
        }
        else
        {
            aligned = true;
            mc.overrideMove = false;
        }
    }
    public enum Type
    {
        CrashUp,
        CrashDown
    }
}

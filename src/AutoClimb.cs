/*
 * State behaviour that sets the universal1 trigger once per stay in its state, on an update that
 * runs in the same frame as the previous update.
 */
using UnityEngine;
using Beldera;
using ValueAnimator;
using Rigidbody = UnityEngine.Rigidbody;

public class AutoClimb : StateMachineBehaviour
{
    public int[] autoclimbForGesutres;
    bool invoked = false;
    MotionControl mc;
    int loopCounter = 0;
    int updatedOnFrame;
    public string prohibitedTransition = "stop o kostíèku -> stop o kostíèku";
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        mc = animator.GetComponent<MotionControl>();
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // A second update within one frame is what fires the trigger; invoked keeps it from firing
        // again until exit.
        if (updatedOnFrame == Time.frameCount)
        {
            if (!invoked)
            {
                mc.mp.SetTrigger(mc.mp.universal1);
                invoked = true;
            }
        }
        updatedOnFrame = Time.frameCount;
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Clearing the flag lets the next entry fire again.
        invoked = false;
    }
}

/*
 * While its state updates and the drawingGesture animator bool is true, forces the MotionControl
 * speed to zero; the component is fetched on every entry.
 */
using UnityEngine;

public class BlockStopResolver : StateMachineBehaviour
{
    MotionControl mc;
    int parameter = Animator.StringToHash("drawingGesture");
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        mc = animator.GetComponent<MotionControl>();
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetBool(parameter))
            mc.setForceSpeed(0);
    }
}

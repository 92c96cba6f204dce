/*
 * On exit, calls turn() only when this instance is the last one entered and its enter and exit
 * count is back to zero; otherwise calls turn(false).
 */
using UnityEngine;

public class AutoTurnEnd : StateMachineBehaviour
{

    MotionControl mc;
    /// <summary>
    /// Static, so it is shared by every instance and the most recent entry of any of them wins.
    /// </summary>
    public static AutoTurnEnd lastActiveCheck;
    int checkCouner;
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        checkCouner--;
        if(mc == null)
            mc = animator.GetComponent<MotionControl>();
        if (lastActiveCheck == this && checkCouner == 0)
            mc.turn();
        else
            mc.turn(false);
    }
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        checkCouner++;
        lastActiveCheck = this;
    }
}

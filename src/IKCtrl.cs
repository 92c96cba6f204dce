using UnityEngine;

/// <summary>
/// Sets the right hand IK goal to a fixed weight and optionally to a target transform.
/// </summary>
[RequireComponent(typeof(Animator))]
public class IKCtrl : MonoBehaviour {
   
	protected Animator animator;

	public bool ikActive = false;
    public float goal = 0;
	public Transform rightHandObj = null;

    // Use this for initialization
    void Start () 
	{
		animator = GetComponent<Animator>();
	}
    
    //a callback for calculating IK
    void OnAnimatorIK()
    {
        if(animator) {
           
            //if the IK is active, set the position and rotation directly to the goal. 
            if(ikActive) {
				print ("asd");
                // Set the right hand target position and rotation, if one has been assigned
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand,goal);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand,goal); 
				// Without a target object the weight still applies, holding the hand towards the
				// last set IK position.
				if(rightHandObj != null) {
                    animator.SetIKPosition(AvatarIKGoal.RightHand,rightHandObj.position);
                    animator.SetIKRotation(AvatarIKGoal.RightHand,rightHandObj.rotation);
                }        
                   
            }
            
            //if the IK is not active, set the position and rotation of the hand back to the original position
            else {          
				// Zero weights give control back to the animation.
				animator.SetIKPositionWeight(AvatarIKGoal.RightHand,0);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand,0); 
            }
        }
    }
}

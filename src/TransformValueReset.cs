/*
 * Once per state entry, overwrites the flagged axes of the animated object's position or rotation
 * when normalized time passes atNormalisedTime. OnStateEnter clears the flag, and OnStateUpdate
 * fires invoke, which reads, patches, writes back and logs.
 */
using UnityEngine;
using PridaVia;

public class TransformValueReset : StateMachineBehaviour
{
	public float atNormalisedTime;
	public Atribute atribute;
	public Vector3 value;
	public bool x, y, z;
	private bool invoked;

	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		invoked = false;
	}

	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!invoked && stateInfo.normalizedTime > atNormalisedTime)
			invoke (animator.transform);			
	}

	void invoke (Transform tr)
	{
		Vector3 v = atribute == Atribute.EulerAngles ? tr.eulerAngles :
			           atribute == Atribute.LocalEulerAngles ? tr.localEulerAngles : 
			           atribute == Atribute.LocalPosition ? tr.localPosition : 
			           tr.position;
		Vector3 was = v;
		// Example: value (0,5,0) with only y set turns (2,1,3) into (2,5,3).
		v = new Vector3 (x ? value.x : v.x, y ? value.y : v.y, z ? value.z : v.z);
		if (atribute == Atribute.EulerAngles) {
			tr.eulerAngles = v;
		} else if (atribute == Atribute.LocalEulerAngles) {
			tr.localEulerAngles = v;
		} else if (atribute == Atribute.LocalPosition) {
			tr.localPosition = v;
		} else {
			tr.position = v;
		}
		CLogger.LogFormat ("Reseting {0} from {1} to {2}", atribute.ToString (), was, v);
		// Pauses the editor after every reset.
		Debug.Break ();
		invoked = true;
	}

	public enum Atribute
	{
		LocalPosition,
		Position,
		EulerAngles,
		LocalEulerAngles
	}
}

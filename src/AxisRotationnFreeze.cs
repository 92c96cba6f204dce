/*
 * Does the same as the position freezer, but for Euler rotation angles. It runs in LateUpdate, so
 * rotation changes made during Update are corrected that same frame. Frozen axes take either
 * overridedRotation or the previous frame's angle, and free axes keep their current angle.
 */
using UnityEngine;

public class AxisRotationnFreeze : MonoBehaviour {
	public bool freezeX,freezeY,freezeZ;

	private Vector3 lastPos;
	private Transform tr;
	public bool overrideRotation;
	public Vector3 overridedRotation;
	
	public void Start () {
		tr = transform;
		lastPos = transform.eulerAngles;

		// All three override angles are written once here, even on axes that are not frozen.
		if (overrideRotation)
			tr.eulerAngles= overridedRotation;
	}

	public void LateUpdate () {
		if (overrideRotation) {
			tr.eulerAngles = new Vector3 (freezeX ? overridedRotation.x : tr.eulerAngles.x, 
			                          freezeY ? overridedRotation.y : tr.eulerAngles.y,
			                          freezeZ ? overridedRotation.z : tr.eulerAngles.z);
		} else {
			tr.eulerAngles = new Vector3 (freezeX ? lastPos.x : tr.eulerAngles.x, 
			                           freezeY ? lastPos.y : tr.eulerAngles.y,
			                           freezeZ ? lastPos.z : tr.eulerAngles.z);
		}
		lastPos = tr.eulerAngles;
	}
}

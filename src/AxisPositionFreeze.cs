/*
 * Holds chosen world-position axes fixed each Update. A frozen axis is pinned to overridedPosition
 * when overridePosition is set. Otherwise it is pinned to the value recorded the frame before.
 * Axes that are not frozen move freely.
 */
using UnityEngine;

public class AxisPositionFreeze : MonoBehaviour {
	public bool freezeX,freezeY,freezeZ;

	private Vector3 lastPos;
	private Transform tr;
	public bool overridePosition;
	public Vector3 overridedPosition;

	public void Start () {
		tr = transform;
		lastPos = transform.position;

		// This applies the whole override vector once, including axes that are not frozen.
		if (overridePosition)
			tr.position = overridedPosition;
	}

	public void Update () {
		if (overridePosition) {
			tr.position = new Vector3 (freezeX ? overridedPosition.x : tr.position.x, 
			                          freezeY ? overridedPosition.y : tr.position.y,
			                          freezeZ ? overridedPosition.z : tr.position.z);
		} else {
			tr.position = new Vector3 (freezeX ? lastPos.x : tr.position.x, 
			                           freezeY ? lastPos.y : tr.position.y,
			                           freezeZ ? lastPos.z : tr.position.z);
		}
		// The value is recorded after clamping, so without an override a frozen axis stays at its
		// Start value.
		lastPos = tr.position;
	}
}

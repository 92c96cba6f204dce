using UnityEngine;

/// <summary>
/// Keeps this GUI element over the screen point of a scene object.
/// </summary>
public class GuiSceneObjectFollow : MonoBehaviour {
	public Transform objectToFollow;
	public Camera cam;

	void LateUpdate() {
		if (objectToFollow == null) {
			return;
		}
		if (cam == null) {
			cam = Camera.main;
		}
		Vector3 point = cam.WorldToScreenPoint(objectToFollow.position);
		transform.position = new Vector3(point.x, point.y, transform.position.z);
	}
}

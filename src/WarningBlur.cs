/*
 * Turns the object to the camera's yaw and narrows its width by its local angle, then pushes it
 * one unit back along its own facing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WarningBlur : MonoBehaviour
{
    private Transform cameraTransform;
	private float size = 1.5f;
    void Start()
    {
        this.cameraTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
		Quaternion rot =  Quaternion.Euler(new Vector3(0, this.cameraTransform.rotation.eulerAngles.y, 0) );

		this.transform.rotation = rot;

		rot = this.transform.localRotation;
		// Folds angles above 180 into 0 to 180, so the width rule treats opposite views alike.
		if(rot.eulerAngles.y > 180)
		{
			var a = rot.eulerAngles;
			a.y -= 180;
			rot.eulerAngles = a;
		}

		// Example: local yaw 0 gives (0 + 10) / 100 = 0.1 and yaw 90 gives (90 + 10) / 100 = 1.0,
		// so the width peaks at 90.
		float widthFactor = (Mathf.Abs(90 - Mathf.Abs(rot.eulerAngles.y - 90) ) + 10) / 100.0f;

		Vector3 vec = new Vector3(widthFactor * size , size,1);
		this.transform.localScale = vec;
		this.transform.localPosition = Vector3.zero;
		this.transform.position += this.transform.TransformDirection(Vector3.back);
	}
}

using UnityEngine;

/// <summary>
/// Spins this transform around Y by speed degrees per second and keeps cam aimed at target.
/// </summary>
public class TestCamera : MonoBehaviour {

	public float speed =0f;
	public Transform cam;

	public Transform target;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		var angles  = transform.eulerAngles;
		angles.y += speed * Time.deltaTime;
		transform.eulerAngles = angles;
		cam.LookAt (target);

	}
}

/*
 * Shows a trail while MotionControl's smoothed massDirection magnitude exceeds minSpeed and
 * inWalkRun is false. On stop, the current trail is detached to the world, deactivated after
 * disableAfter, and the next trail in the pool becomes current. Disabling this component for
 * minDuration after a start and minPause after a stop keeps trails from flickering on and off.
 */
using UnityEngine;
using UnityEngine.Assertions;

using AdvancedInspector;

[RequireComponent(typeof(MotionControl))]
public class Trails : MonoBehaviour {
	
	public Transform root;
	public float disableAfter = 0.3f;

	public float minSpeed = 1;
	public float minDuration = 0.3f;
	public float minPause = 0.2f;

	public Transform[] trails;

	private MotionControl motionControl;

	private int counter = 0;

	private bool active = false;

	private float lastActiveTime = 0;

	/// <summary>
	/// Rest pose of each trail under root, restored on every reuse because Disable detaches it.
	/// </summary>
	private Vector3[] localPosition;
	private Quaternion[] localRotation;

	public void Start() {
		motionControl = GetComponent<MotionControl>();

		localPosition = new Vector3[trails.Length];
		localRotation = new Quaternion[trails.Length];

		for(int i=0;i<trails.Length;i++){
			localPosition[i] = trails[i].localPosition;
			localRotation[i] = trails[i].localRotation;
		}
	}
	
	public void Update(){

		float speed = motionControl.massDirectionSmoothed.magnitude;
		if(!active && !motionControl.inWalkRun && speed > minSpeed){
			Enable();

			// With the component off, Update stops running, so the trail stays on for at least
			// minDuration.
			enabled = false;
			Invoker.InvokeDelayed(new Invokable(() => { enabled = true; }), minDuration, TimeType.GameTime);
		} else if(active) {
			if(speed < minSpeed || motionControl.inWalkRun){
				Disable();

				enabled = false;
				Invoker.InvokeDelayed(new Invokable(() => { enabled = true; }), minPause, TimeType.GameTime);
			}
		}
	}

	private void Enable() {
		active = true;
		// Puts the trail back under root at its recorded pose before showing it.
		trails[counter].SetParent(root);
		trails[counter].localPosition = localPosition[counter];
		trails[counter].localRotation = localRotation[counter];

		trails[counter].gameObject.SetActive(true);
	}

	private void Disable() {
		// Once detached, the trail stays where it was instead of following root while it waits to
		// be hidden.
		trails[counter].SetParent(null);

		Transform trail = trails[counter];

		lastActiveTime = Time.timeSinceLevelLoad;
		// The captured local keeps the delay aimed at this trail after counter advances.
		Invoker.InvokeDelayed(new Invokable(() => { trail.gameObject.SetActive(false); }), disableAfter, TimeType.GameTime);

		active = false;
		// Wraps around the pool: with 3 trails, counter 2 becomes 0.
		counter = ++counter % trails.Length;
	}
}

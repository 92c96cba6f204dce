/*
 * Wanders a set of transforms around this object's position. Each object turns smoothly toward its
 * own target rotation and moves along its forward axis, and one object at a time, in round-robin
 * order, gets a new target. Targets point to a random spot inside the maxDistanceFromCenter box,
 * or back toward the centre on any axis where the object has strayed outside it. After hide in
 * play mode, targets aim into endArea instead. Each object deactivates once inside that area, and
 * the whole part switches off when none are left. Start must run before Update because it sizes
 * the per-object arrays.
 */
using UnityEngine;
using PridaVia;

public class RandomMovement : ScenePart {
	public Transform[] objects;

	/// <summary>
	/// Per-object SmoothDampAngle velocity for each Euler axis, passed by ref. It is angular
	/// smoothing state, not movement speed.
	/// </summary>
	private Vector3[] velocities;
	/// <summary>
	/// Euler angles each object is currently easing toward.
	/// </summary>
	private Vector3[] targetRotation;

	public Vector3 localSpeed;
	public float rotationSpeed;
	public Vector3 maxDistanceFromCenter;
	public Bounds spawnArea;
	public Bounds endArea;
	public float pauseBetweenDirectionChange = 0.5f;
	
	/// <summary>
	/// Index of the object that is retargeted next.
	/// </summary>
	private int nextIndex;
	/// <summary>
	/// Seconds of environment time until the next retarget.
	/// </summary>
	private float toNext;
	private bool ending;

	/// <summary>
	/// Gives every object an initial target so none starts at the default rotation.
	/// </summary>
	void Start () {
		velocities = new Vector3[objects.Length];
		targetRotation = new Vector3[objects.Length];

		for(int i=0;i<objects.Length;i++) {
			switchDirections(i);
		}
	}
	
	void Update () {	
		int enabled = 0;

		// While paused, nothing moves and the retarget countdown holds.
		if (Mathf.Approximately(0, Time.timeScale))
			return;
		
		for(int i=0;i<objects.Length;i++) {
			Transform obj = objects[i];
			
			// && binds tighter than ||. When not ending, every object moves. When ending, an
			// object moves only while its offset from this transform lies outside endArea and
			// deltaTime is positive; otherwise it is deactivated.
			if(!ending || !endArea.Contains(obj.position - transform.position) && Time.deltaTime > 0) {
				obj.eulerAngles = new Vector3(Mathf.SmoothDampAngle(obj.eulerAngles.x, targetRotation[i].x, ref velocities[i].x, rotationSpeed), 
				                              Mathf.SmoothDampAngle(obj.eulerAngles.y, targetRotation[i].y, ref velocities[i].y, rotationSpeed), 
				                              Mathf.SmoothDampAngle(obj.eulerAngles.z, targetRotation[i].z, ref velocities[i].z, rotationSpeed));
				
				// While ending, the step uses TimeScaler's environment delta instead of
				// Time.deltaTime.
				obj.position += obj.rotation * localSpeed * (ending ? TimeScaler.enviromentDeltaTime : Time.deltaTime);

				enabled++;
			} else {
				obj.gameObject.SetActive(false);
			}
		}

		// Once no object is still moving during ending, the part turns itself off and clears the
		// flag so it is ready for the next show.
		if(enabled == 0 && ending) {
			gameObject.SetActive(false);
			ending = false;
		}

		// The pause is split across objects. With 0.5 s and 5 objects, one object is retargeted
		// every 0.1 s, so each one gets a new target every 0.5 s.
		if(toNext <= 0){
			nextIndex = (nextIndex + 1) % objects.Length;
			toNext = pauseBetweenDirectionChange / objects.Length;
			switchDirections(nextIndex);
		}
		toNext -= TimeScaler.enviromentDeltaTime;
	}

	private void switchDirections(int index){
		Vector3 objPosition = objects[index].position;
		
		// localObjPos points from the object to the centre; its inverse is the object's offset
		// from the centre.
		Vector3 localObjPos = transform.position - objPosition;
		Vector3 localObjPosInverse = -localObjPos;
		
		if(ending) {
			// Takes the nearest point of endArea to the object's offset and turns it into a
			// world-space direction from the object.
			Vector3 target = endArea.ClosestPoint(localObjPosInverse) + transform.position - objPosition;

			// If the object already sits on that point, the vector is zero and the previous target
			// is kept.
			if(target != Vector3.zero)
				targetRotation[index] = Quaternion.LookRotation(target).eulerAngles;
		} else {
			
			// Direction from the object to a random point inside the box of half-size
			// maxDistanceFromCenter around the centre.
			Vector3 rndTmp = transform.position + new Vector3(Random.Range(-maxDistanceFromCenter.x, maxDistanceFromCenter.x),
			                                                  Random.Range(-maxDistanceFromCenter.y, maxDistanceFromCenter.y),
			                                                  Random.Range(-maxDistanceFromCenter.z, maxDistanceFromCenter.z)) - objPosition;
			
			// Works per axis. With maxDistanceFromCenter.x = 5 and an offset x of 7, the x
			// component becomes -7 and steers back toward the centre; inside the box the random
			// component is used.
			targetRotation[index] = Quaternion.LookRotation(new Vector3(Mathf.Abs(localObjPosInverse.x) > maxDistanceFromCenter.x ? localObjPos.x : rndTmp.x,
			                                                            Mathf.Abs(localObjPosInverse.y) > maxDistanceFromCenter.y ? localObjPos.y : rndTmp.y,
			                                                            Mathf.Abs(localObjPosInverse.z) > maxDistanceFromCenter.z ? localObjPos.z : rndTmp.z)).eulerAngles;
		}
	}
	
	
	[AdvancedInspector.Inspect]
	public override void show() {
		// Only an inactive part respawns: each object is scattered inside spawnArea, offset by
		// this position, and then activated.
		if(!gameObject.activeSelf){
			ending = false;
			for(int i=0;i<objects.Length;i++){
				objects[i].position = spawnArea.center + transform.position + 
					new Vector3(Random.Range(-spawnArea.extents.x, spawnArea.extents.x),
					            Random.Range(-spawnArea.extents.y, spawnArea.extents.y), 
					            Random.Range(-spawnArea.extents.z, spawnArea.extents.z));
				objects[i].gameObject.SetActive(true);
			}
			gameObject.SetActive(true);
		} else {
			CLogger.LogWarningFormat<CLogger>("You are trying to enable already enabled movement {0}.", gameObject.name);
		}
	}
	
	[AdvancedInspector.Inspect]
	public override void hide() {
		// In play mode hide only raises the flag, and Update steers objects into endArea before
		// switching off. In edit mode everything is disabled at once.
		if(Application.isPlaying) {
			ending = true;
		} else {
			Debug.Log("In edit mode hide immediately");
			for (int i=0;i<objects.Length;i++){
				objects[i].gameObject.SetActive(false);
			}
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Green marks the spawn area, yellow the wander box (full size, twice the half-extents) and
	/// red the end area, all relative to this position.
	/// </summary>
	public void OnDrawGizmosSelected() {

		Gizmos.color = Color.green;

		Gizmos.DrawWireCube(transform.position + spawnArea.center, spawnArea.size);

		Gizmos.color = Color.yellow;
		
		Gizmos.DrawWireCube(transform.position, maxDistanceFromCenter * 2);

		Gizmos.color = Color.red;

		Gizmos.DrawWireCube(transform.position + endArea.center, endArea.size);
		

	}
}

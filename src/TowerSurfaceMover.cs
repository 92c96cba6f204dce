/*
 * Moves an object each frame by speed along its own axes. The result goes through RoundVector and
 * CollisionResolver.toWorldPos with radius Level.Instance.radius + radiusOffset, which sets it
 * back onto the tower. With correctAngle, the X rotation blends toward a target that is recomputed
 * every rotationCheckFrequency seconds. That target depends on which half-circle relative to the
 * player the object is in and on whether it is above a floor-based height, plus random jitter.
 * hide lowers that height reference, and the object deactivates once it falls below it.
 */
using UnityEngine;
using UnityEngine.Assertions;

using AdvancedInspector;

public class TowerSurfaceMover : ScenePart {

	public Vector3 speed;
	public bool changeSpeedByDirection = false;
	public bool correctAngle = false;
	public bool test = false;

	public float radiusOffset = 0;

	public float leftUpAngle;
	public float leftDownAngle;
	public float rightUpAngle;
	public float rightDownAngle;

	public float heightOffset = -1;
	public float initHeightOffset = -8;

	public float rotationSpeed = 1;
	public float rotationCheckFrequency = 1;
	public float zRotation = -90;

	public float angleRandomRange = 15;

	public float targetRotation;
	public MotionControl.Direction direction;

	private Transform tr;

	private float originalRotation;
	/// <summary>
	/// Blend factor from originalRotation to targetRotation; it climbs past 1 before a retarget.
	/// </summary>
	public float amount;

	public bool hiding;

	public void OnEnable() {
		tr = transform;
		ResolveTargetRotation();		
	}

	public void OnDisable() {
		hiding = false;
	}
	
	public void Start () {

	}
	
	public void Update () {

		// When changeSpeedByDirection is on, a Right direction negates speed. TransformDirection
		// makes speed relative to the object's axes.
		RoundVector localPos = RoundVector.FromVector(tr.position + tr.TransformDirection(changeSpeedByDirection ? direction == MotionControl.Direction.Left ? speed:-speed : speed) * Time.deltaTime);

		tr.position = CollisionResolver.toWorldPos(localPos.posAngle, localPos.height, Level.Instance.radius + radiusOffset);

		if(!correctAngle)
			return;


		
		// Y follows the negated posAngle, and Z is held at zRotation.
		tr.localEulerAngles = new Vector3(Mathf.LerpAngle (originalRotation, targetRotation, amount), -localPos.posAngle, zRotation);

		// With rotationCheckFrequency 1, the target is recomputed about once per second of game
		// time.
		amount += Time.deltaTime / rotationCheckFrequency;
		if(amount > 1)
			ResolveTargetRotation();

	}

	public void ResolveTargetRotation() {
		RoundVector localPos = RoundVector.FromVector(tr.position);
		
		float playerPos = Level.Instance.Mc.positionAngle;
		// mod is the angle opposite the player. With the player at 270, mod is 90, so Left means
		// below 90 or above 270. With the player at 90, mod is 270, so Left means between 90 and
		// 270.
		float mod = (playerPos + 180) % 360;

		if(mod < playerPos)
			direction = localPos.posAngle < mod || localPos.posAngle > playerPos ? MotionControl.Direction.Left : MotionControl.Direction.Right;
		else
			direction = localPos.posAngle < mod && localPos.posAngle > playerPos  ? MotionControl.Direction.Left : MotionControl.Direction.Right;
		
		// The previous target becomes the starting angle of the next blend.
		originalRotation = targetRotation;
		
		// While hiding, initHeightOffset replaces heightOffset, which lowers the reference.
		float reference = Level.Instance.terrain.maxFloorPhysic + (hiding ? initHeightOffset : heightOffset);
		
		if(direction == MotionControl.Direction.Left) {
			targetRotation = tr.position.y > reference ? leftDownAngle : leftUpAngle;
		}else {
			targetRotation = tr.position.y > reference ? rightDownAngle : rightUpAngle;
		}

		// Deactivation while hiding happens here, and OnDisable clears hiding.
		if(tr.position.y < reference && hiding) {
			gameObject.SetActive(false);
		}

		// With angleRandomRange 15, the jitter is between -7.5 and 7.5 degrees.
		float rand = Random.value * angleRandomRange - angleRandomRange / 2;

		targetRotation += rand;

		amount = 0;
	}

	public void OnDrawGizmos() {
		// Lets Update run from gizmo drawing when test is set. tr is assigned here because
		// OnEnable may not have run.
		if(test){
			tr = transform;
			Update ();
		}
	}

	[Inspect]
	override public void show() {
		// The object starts at the same height that hiding later uses as its reference.
		transform.position = new Vector3(transform.position.x, Level.Instance.terrain.maxFloorPhysic + initHeightOffset, transform.position.z);
		gameObject.SetActive(true);
		hiding = false;
	}

	[Inspect]
	override public void hide() {
		// Only sets the flag; the object turns off in ResolveTargetRotation once below the
		// reference.
		hiding = true;
	}

}

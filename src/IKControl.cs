/*
 * Drives foot and hand IK toward collision-corrected contact points. Start builds one IKSetup per
 * limb and indexes them in setup. Update stores a frame-scaled step in the static lerpK, which all
 * smoothing uses. OnAnimatorIK runs on the base layer only: it zeroes foot weights while running
 * and lets each enabled limb blend its target. Gizmos draw each limb's target in green while it
 * has a contact point and in red otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
public class IKControl : MonoBehaviour {

	Animator anim;

	public bool ikActive = false;

	CollisionResolver col;
	MotionControl mc;
	PointCollisionController controler;

	[System.Serializable]
	public class IKSetup
	{
		public UnityEngine.Transform controlPointOffset;
		public CollisionResolver.mode lastMode = CollisionResolver.mode.all;
		public PointCollisionController.Point point;
		public UnityEngine.Quaternion rotation;
		float lastPositionWeight;
		UnityEngine.AvatarIKGoal goal;
		UnityEngine.HumanBodyBones bone;
		IKControl control;
		Transform boneTr;
		public float rotationWeight;
		public float positionWeight;
		public bool enable;
		public Vector3 lastPosition;
		public int lastUpdate;
		public IKSetup(UnityEngine.AvatarIKGoal goal,UnityEngine.HumanBodyBones bone, IKControl control){
			this.goal = goal;
			this.bone = bone;
			this.control = control;
			this.boneTr = control.anim.GetBoneTransform (bone);
			this.point = null;
		}

		[AdvancedInspector.Inspect]
		public float smoothedPositionWeight {
			get {
				// Reading this property advances the blend by at most 0.2 × lerpK per read. For
				// example, a speed of 1 at 60 fps gives 0.2 × 0.0167 ≈ 0.0033. process reads it
				// twice per call when correctAngle is set.
				lastPositionWeight = Mathf.MoveTowards (lastPositionWeight, positionWeight, 0.2f*lerpK);
				return lastPositionWeight;
			}
		}

		public void process(){
			
			// Limbs whose blended and target weights are both near zero are skipped, and their
			// animator weights stay as last set.
			if (lastPositionWeight < 0.01f&&positionWeight<0.1f)
				return;

			// When more than two frames have passed since the last call, the target snaps straight
			// to the corrected offset instead of easing from a stale position.
			if(Time.frameCount-2 > lastUpdate && point != null && point.point != null)
				lastPosition = point.lastData.correctedPosition - point.point.position + boneTr.position;
			lastUpdate = Time.frameCount;
			if (point == null || point.point == null || !point.lastData.corrected) {
				
				// When the contact is lost, the point and target weight are dropped and the target
				// eases back onto the bone.
				point = null;
				positionWeight = 0f;
				lastPosition = Vector3.MoveTowards (lastPosition, boneTr.position, lerpK);
			}
			else{
				// While a contact is held, the target moves at most one unit per call toward the
				// bone position shifted by the contact's correction.
				lastPosition = Vector3.MoveTowards(lastPosition,point.lastData.correctedPosition-point.point.position+boneTr.position,1f);
				}
			// Both weights use the smoothed position weight, and both are zero whenever
			// correctAngle is off.
			control.anim.SetIKPositionWeight(goal, control.mc.correctAngle ?smoothedPositionWeight : 0);
			control.anim.SetIKRotationWeight(goal, control.mc.correctAngle ?smoothedPositionWeight : 0);
			control.anim.SetIKRotation(goal, boneTr.rotation);
			control.anim.SetIKPosition(goal, lastPosition);

		}
		public void forceDisable() {
			enable = false;
			control.anim.SetIKPositionWeight (goal, 0);
		}

	}

	public IKSetup leftFoot;
	public IKSetup leftHand;
	public IKSetup rightFoot;
	public IKSetup rightHand;

	public static float ikLerpSpeed = 1f;
	public float _ikLerpSpeed = 1f;
	public static float lerpK;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
		mc = GetComponent<MotionControl> ();
		col = mc.col;
		controler = GetComponent<PointCollisionController> ();
		leftFoot = new IKSetup(AvatarIKGoal.LeftFoot,HumanBodyBones.LeftFoot,this);
		leftHand = new IKSetup(AvatarIKGoal.LeftHand,HumanBodyBones.LeftHand,this);
		rightFoot = new IKSetup(AvatarIKGoal.RightFoot,HumanBodyBones.RightFoot,this);
		rightHand = new IKSetup(AvatarIKGoal.RightHand,HumanBodyBones.RightHand,this);
		setup = new Dictionary<AvatarIKGoal, IKSetup>();
		setup.Add (AvatarIKGoal.LeftFoot, leftFoot);
		setup.Add (AvatarIKGoal.LeftHand, leftHand);
		setup.Add (AvatarIKGoal.RightFoot, rightFoot);
		setup.Add (AvatarIKGoal.RightHand, rightHand);

	}

	public Dictionary<AvatarIKGoal,IKSetup> setup;
	private void Update()
	{
		// Update runs before the animator's IK pass, so lerpK holds this frame's delta.
		lerpK = ikLerpSpeed * Time.deltaTime;
	}

	private void OnAnimatorIK(int layerIndex)
	{
		if (layerIndex != 0)
			return;
		if (anim&&ikActive) {
			ikLerpSpeed = _ikLerpSpeed;
			// While walking or running with speed above one, foot targets are released so the feet
			// follow the animation.
			if (mc.inWalkRun && mc.realSpeed > 0.01f && mc.speed>1f) {
				leftFoot.positionWeight = 0f;
				rightFoot.positionWeight = 0f;
			}
			if (leftFoot.enable) {
				leftFoot.process ();
			}
			if (rightFoot.enable) {
				rightFoot.process ();
			}
			if (leftHand.enable) {
				leftHand.process ();
			}
			if (rightHand.enable) {
				rightHand.process ();
			}

		} 
	}

	void OnDrawGizmos(){
		if (setup == null)
			return;
		foreach (var pair in setup) {
			Gizmos.color = pair.Value.point == null ? Color.red : Color.green;
			Gizmos.DrawCube (pair.Value.lastPosition, new Vector3 (0.1f, 0.1f, 0.1f));
		}
	}
}

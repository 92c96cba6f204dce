/*
 * Aligns a set of tracked body points against the circular terrain and turns their corrections
 * into one averaged move. Start runs init, which sorts the configured parts into hand and foot
 * arrays, picks the root point and finds each point's nearest rigidbody. calculateMove then
 * resolves each point at its pre-IK position plus the proposed move, and tracks each point's speed
 * and distance to the terrain. It kills the character through LifeControl when a point strikes the
 * top or side of a tile, and it picks a stationary point and the feet that should stay planted.
 * The result is the mean correction of the qualifying points, or the raw move when none qualify.
 */
using UnityEngine;
using Beldera;
using AdvancedInspector;
using System;

public class PointCollisionController : MonoBehaviour
{
	/// <summary>
	/// disabled is 0, so it is the default ik value of a new Point.
	/// </summary>
	public enum IKGoal {
		disabled = 0,
		LeftFoot = 1,
		LeftHand =2,
		RightFoot =3,
		RightHand =4,
	}
	/// <summary>
	/// Each mapping tests three cases and falls back to the right hand, so IKGoal.disabled and any
	/// unmatched input map to RightHand.
	/// </summary>
	public static class IKConverter {
		public static IKGoal toIkGoal(AvatarIKGoal goal) {
			if (goal==AvatarIKGoal.LeftFoot)
				return IKGoal.LeftFoot;
			if (goal==AvatarIKGoal.LeftHand)
				return IKGoal.LeftHand;
			if (goal==AvatarIKGoal.RightFoot)
				return IKGoal.RightFoot;
			return IKGoal.RightHand;
		}
		public static IKGoal toIkGoal(AvatarTarget goal) {
			if (goal==AvatarTarget.LeftFoot)
				return IKGoal.LeftFoot;
			if (goal==AvatarTarget.LeftHand)
				return IKGoal.LeftHand;
			if (goal==AvatarTarget.RightFoot)
				return IKGoal.RightFoot;
			return IKGoal.RightHand;
		}
		public static AvatarIKGoal toAvatarIkGoal(IKGoal goal) {
			if (goal==IKGoal.LeftFoot)
				return AvatarIKGoal.LeftFoot;
			if (goal==IKGoal.LeftHand)
				return AvatarIKGoal.LeftHand;
			if (goal==IKGoal.RightFoot)
				return AvatarIKGoal.RightFoot;
			return AvatarIKGoal.RightHand;
		}

		public static HumanBodyBones toBodyBone(AvatarIKGoal goal) {
			return toBodyBone(toIkGoal(goal));
		}
		public static HumanBodyBones toBodyBone(AvatarTarget goal) {
			return toBodyBone(toIkGoal(goal));
		}
		public static HumanBodyBones toBodyBone(IKGoal goal) {
			if (goal==IKGoal.LeftFoot)
				return HumanBodyBones.LeftFoot;
			if (goal==IKGoal.LeftHand)
				return HumanBodyBones.LeftHand;
			if (goal==IKGoal.RightFoot)
				return HumanBodyBones.RightFoot;
			return HumanBodyBones.RightHand;
		}
		/// <summary>
		/// bone must not be null, since Equals is called on it.
		/// </summary>
		public static IKGoal stringToIKGoal(string bone) {
			if (bone.Equals("LF"))
				return IKGoal.LeftFoot;
			if (bone.Equals("LH"))
				return IKGoal.LeftHand;
			if (bone.Equals("RF"))
				return IKGoal.RightFoot;
			return IKGoal.RightHand;
		}
	}

	[System.Serializable]
	public class Point{
		public Transform point;
		public Vector3 positionBeforeIk;

		public Vector3 lastMove;
		public Vector3 lastPosition;
			
		[Inspect]
		[ReadOnly]
		public CollisionResolver.CorrectedData lastData;

		public float vTerrainDistance;

		public bool shoudStayOnThisPoint;
		public bool stayOnThisPoint;
		public float lastMagnitude;

		public float speed;
		public float speedSmooth;

		public bool basic;
		public bool root;
		public bool foot;
		public bool hand;
		public bool disable;
		public float dieLimit;
		public IKGoal ik;
		[NonSerialized]
		public Rigidbody nearRigidbody;

		/// <summary>
		/// Stores the first Rigidbody found on tr (by default the point itself) or on one of its
		/// ancestors. The search stops at the scene root, or at a parent that holds a
		/// PointCollisionController, which is not itself searched. Without a hit, nearRigidbody
		/// keeps its previous value.
		/// </summary>
		public void FindNearRigidbody(Transform tr = null) {		
			if (tr==null)
				tr = point;
			Rigidbody rb = tr.GetComponent<Rigidbody>();
			if (rb!=null) {
				nearRigidbody = rb;
				return;
			}
			Transform tParent = tr.parent;
			if (tParent==null)
				return;
			PointCollisionController parentController = tParent.GetComponent<PointCollisionController>();
			if (parentController!=null)
				return;
			FindNearRigidbody(tParent);
		}
	
		public override string ToString()
		{
			if (point == null)
				return "SELECT tranform as point!";
			return point.name+" : "+vTerrainDistance;
		}
	}

	[Group("Nastaveni", 1, 1, 0, 0.3f)]
	public Transform centerOfBody;
	[Group("Nastaveni", 1, 1, 0, 0.3f)]
	public float stayDetectTreshold =0.1f;
	[HideInInspector]
	public bool alignHand;
	[HideInInspector]
	public bool alignFoot;
	public bool disablePoints;
	[SerializeField]
	[Group("Nastaveni", 1, 1, 0, 0.3f)]
	public Point[] parts;
	[HideInInspector]
	public Point[] footParts;
	[HideInInspector]
	public Point[] handParts;
	[NoPicker]
	[Expandable(false)]
	public Point root;
	/// <summary>
	/// Rebuilt on each calculateMove call; stays null when no part qualifies and no root part is
	/// present.
	/// </summary>
	[HideInInspector]
	public Point stationaryPoint;

	[Group("Nastaveni", 1, 1, 0, 0.3f)]
	public float maxStep = 10;

	Animator animator;

	LifeControl lc;
	CollisionResolver collisionResolver;
	CollisionResolver.CorrectionDirection direction;
	Vector3 lastCorrection;

	IKControl ikc;
	Transform tr;

	ActiveColumns columns;

	/// <summary>
	/// These receive alignPosition's out values in the body-center check; only the returned
	/// position and the angle are used.
	/// </summary>
	CollisionResolver.mode unusedMode;
	int unusedStep;
	int unusedHeight;
	float unusedStepPos;

	[Group("Debugging", 1f, 0.5f, 0.5f, 0.6f)]
	public float gizmosSize = 0.05f;

	float size;
	IKControl.IKSetup setup;

	Vector3 originalMove;
	Vector3 correctedMove;
	PartHandler lastDieHandler;
	public bool flowMode = false;
	public AnimationCurve flowMatchingCurve = new AnimationCurve();
	public float flowModeToleration =0.3f;
	/// <summary>
	/// While playing, a second init call returns early once this is set.
	/// </summary>
	bool inited = false;
	/// <summary>
	/// init must run before calculateMove, which needs collisionResolver, root, footParts and lc.
	/// </summary>
	void Start()
	{
		tr = transform;
		inited = false;
		init();
		animator = GetComponent<Animator>();
		ikc = GetComponent<IKControl>();
		columns = ActiveColumns.getInstance();
	}

	[Inspect]
	void testReferencing ()
	{
		foreach (Point footPart in footParts) {
			foreach (Point part in parts) {
				if (footPart.point==part.point) {
					Debug.Log(footPart.ToString()+"test: "+(footPart==part));
				}
			}
		}
	}

	/// <summary>
	/// The body center first fixes the angle and height of the correction direction; when the
	/// center is inside terrain, the height is taken from its aligned position. Example: two
	/// qualifying parts corrected by (0,0.2,0) and (0,0.4,0) return (0,0.3,0). With none
	/// qualifying, the input move is returned unchanged.
	/// </summary>
	public Vector3 calculateMove(Vector3 move, bool f= false) {		
		originalMove = move;
		direction.angle = CollisionResolver.getPositionAngle(centerOfBody.position);
		direction.height = centerOfBody.position.y;
		if (collisionResolver.isInTerrain( CollisionResolver.getStep(direction.angle), CollisionResolver.heightToStepHeight(centerOfBody.position.y))) {
			Vector3 c = collisionResolver.alignPosition(centerOfBody.position, centerOfBody.position, CollisionResolver.mode.all, out direction.angle, out unusedStep, out unusedStepPos, out unusedHeight, out unusedMode, false);
			direction.height =  c.y;
		}


		Vector3 cmove = Vector3.zero;
		stationaryPoint = null;
		int count = 0;
		for (int i = 0; i < parts.Length; i++) {
			Point p = parts [i]; 
			Vector3 cp = p.positionBeforeIk + move;

			CollisionResolver.mode mode = CollisionResolver.mode.all;

			// Aligned hands and feet resolve vertically only; the other parts resolve in every
			// direction.
			if (p.hand && alignHand || p.foot && alignFoot) { 
				mode = CollisionResolver.mode.verticalActive;
			}

			p.lastData = collisionResolver.alignPosition(cp, p.lastData, direction, mode);
			// The top falling tile at the part's step is taken here so that the death branch can
			// pass it to die.
			PartHandler sample = columns.strictActiveFallings [p.lastData.step].Peek ();
			// A positive value means the correction lowered the point, e.g. original y 3.2 and
			// corrected y 3.0 give 0.2. The terrain distance then counts as 0.
			float tileTop = p.lastData.originalPosition.y - p.lastData.correctedPosition.y;
			p.vTerrainDistance = (tileTop > 0)? 0: collisionResolver.getVDistanceFromTerrain(p.lastData.correctedPosition.y, p.lastData.step);
		

			p.stayOnThisPoint = p.vTerrainDistance < stayDetectTreshold;
			// Hands get this flag here only while alignHand is set; feet may gain it after the
			// loop.
			p.shoudStayOnThisPoint = p.stayOnThisPoint && p.hand && alignHand;

			// Speed comes from the transform's real motion since the previous call, not from the
			// proposed move.
			p.lastMove = p.point.position - p.lastPosition;
            p.lastMagnitude = p.lastMove.magnitude;

			p.speed = p.lastMagnitude / Time.deltaTime;
			p.lastPosition = p.point.position;
			// Exponential smoothing: with deltaTime 0.02 the factor is 0.2, so speedSmooth covers
			// a fifth of the gap to speed.
			p.speedSmooth = Mathf.Lerp (p.speedSmooth, p.speed , Time.deltaTime*10);

			// Death occurs on a vertical-only correction that lowered the point, or on a
			// horizontal correction with terrain half a unit ahead, or half a unit behind while
			// speed exceeds dieLimit. Since && binds tighter than ||, the dieLimit test applies
			// only to the behind case.
			if (p.lastData.mode == CollisionResolver.mode.verticalActive 
				&& tileTop > 0  ||  //top of tile
				p.lastData.mode == CollisionResolver.mode.horizontalActive 
				&& (collisionResolver.isInTerrain (p.lastData.correctedPosition + tr.forward * 0.5f) || 
					collisionResolver.isInTerrain (p.lastData.correctedPosition - tr.forward * 0.5f) 
					&& p.dieLimit < p.speed)
				)//side of tile
			{
				// The tile is raised by tileTop and a zero move is returned; the remaining parts
				// are not processed on this call.
				lastDieHandler = sample;
				lc.die (sample);
				sample.transform.position += new Vector3 (0, tileTop, 0);
				return Vector3.zero;
			}

			// A zero deltaTime can make speed NaN or infinite, which the Lerp carries into
			// speedSmooth.
			if (float.IsNaN(p.speedSmooth)) {
				p.speedSmooth = p.speed;
			}
				
			if (p.lastData.corrected) {
				if (p.basic|| p.hand || p.foot) {
					Vector3 diff = p.lastData.correctedPosition - p.positionBeforeIk;
					size = diff.magnitude;

					// Only corrections shorter than 0.9 enter the average; a 1.2 correction is
					// skipped and is not counted.
					if (size < 0.9) {
						cmove += diff;
						count++;
					}
				}
			} 

			if (p.basic || (p.hand && alignHand || p.foot && alignFoot)) {
				// Among the qualifying parts within 0.1 of the terrain, the one that moved least
				// since the last call wins. The root acts as a fallback and can still be replaced
				// by a later part.
				if (stationaryPoint == null || p.lastMagnitude < stationaryPoint.lastMagnitude ) {
					if (p.vTerrainDistance < 0.1f) {
						stationaryPoint = p;
					}
				}
			} 
			if (stationaryPoint == null && p.root)
				stationaryPoint = p;




		}
		cmove = count == 0 ? move: cmove / count;

		float minAngle = 360;
		Point minFoot =null;
		// Marks the foot whose angular position is nearest the root's as a foot that should stay
		// planted. Any standing foot within 0.15 units of arc (converted by lengthToAngle) is
		// marked too. footParts must not be empty and root must be set.
		for (int i = 0; i < footParts.Length; i++) {
			float pAngle = Mathf.Abs (Mathf.DeltaAngle (footParts[i].lastData.posAngle, root.lastData.posAngle));
			if (pAngle < minAngle || minFoot == null) {
				minAngle = pAngle;
				minFoot = footParts [i];
			}
			if (pAngle < 0.15f * CollisionResolver.lengthToAngle && footParts[i].stayOnThisPoint)
				footParts[i].shoudStayOnThisPoint = true;

		}
		minFoot.shoudStayOnThisPoint = true;
		this.correctedMove = cmove;
		return cmove;
	}

	/// <summary>
	/// While playing this runs once; outside play mode every call rebuilds. hand, foot and root are
	/// treated as exclusive roles, and if several parts are flagged root, the last one wins.
	/// </summary>
	void init()
	{if (inited && Application.isPlaying)
			return;
		collisionResolver = FindObjectOfType<CollisionResolver> ();
		int hc = 0;
		int fc = 0;
		foreach (Point p in parts) {
			if (p.hand)
				hc++;
			else if (p.foot)
				fc++;
			else if (p.root)
				root = p;
			p.FindNearRigidbody ();
		}
		handParts = new Point[hc];
		footParts = new Point[fc];
		int f=0, h=0;
		for (int i = 0; i < parts.Length; i++) {
			if (parts [i].foot) {
				footParts [f] = parts [i];
				f++;
			} else if (parts [i].hand) {
				handParts [h] = parts [i];
				h++;
			}
		}

		inited = true;
		lc = GetComponent<LifeControl> ();
	}
}

/*
 * Watches one configured body bone of the player and signals the animator with a corner crash or
 * corner fall integer when that bone enters a window just past a rising or falling terrain step.
 * Per-animator-state settings come from a static JSON database shared by all instances; hashToId
 * indexes it by state hash, and the entry with key 0 is the default. init loads that database,
 * subscribes to player state change and transition events, and starts rebuilding the windows every
 * 0.1 s. Each state change picks the active record, its Setup and the bone. rebuildCheckArea
 * chooses step indices and angular windows from the predicted terrain. Update tests the bone
 * against those windows and pauses checking for 0.3 s after a hit.
 */
using UnityEngine;
using PridaVia;
using System.Collections.Generic;
using AdvancedInspector;
using System.Collections;
using System;

[RequireComponent(typeof(MotionControl))]
public class CornerCrashChecker : MonoBehaviour
{
	public Transform leftFoot;
	public Transform rightFoot;
    /// <summary>
    /// Setup of the database entry with key 0, refreshed on every init; changeState falls back to
    /// it.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
	[DisplayAsParent (false)]
	public Setup defaultSetup;


    [System.NonSerialized]
    static Beldera.JSONBase.Database<CornerCrashState> perStateSetup;
    /// <summary>
    /// Maps an animator state hash to its database key; on duplicate hashes the first entry is kept
    /// and later ones are logged as errors.
    /// </summary>
    static Dictionary<int,int> hashToId;

    [ReadOnly]
	[DisplayAsParent (false)]
	Setup actual;
    /// <summary>
    /// The entry for the current state; its disable flags, minTime and onlyForLevel apply even when
    /// its own setup is not used.
    /// </summary>
    [ReadOnly]
    [System.NonSerialized]
    [Expandable(false)]
    CornerCrashState actualState;

    private Vector3 predictionPoint;
	/// <summary>
	/// Update derives the prediction point's angle, step and height above terrain through the
	/// owning checker's CollisionResolver, then stores the foot's position.
	/// </summary>
	[Serializable]
	private class FootInfo
	{
		public Transform foot;

		public Vector3 lastPosition;
		public Vector3 predictionPoint;
		public Vector3 direction;
		public float magnitude;
		public float angle;
		public int step;
		public float height;
		public AvatarTarget name;

		CornerCrashChecker context;

		public FootInfo (CornerCrashChecker context, Transform foot, AvatarTarget name)
		{
			this.foot = foot;
			this.context = context;
			this.name = name;
		}

		public void Update ()
		{
			magnitude = direction.magnitude;
			angle = CollisionResolver.getPositionAngle (predictionPoint);
			step = CollisionResolver.getStep (angle);
			height = context.col.getVDistanceFromTerrain (predictionPoint.y, step);
			lastPosition = foot.position;
		}
	}

	private FootInfo left, right;

	private float stepPosition;
	private int predictionStep;

	private FootInfo stationary;
	private FootInfo front;
	private FootInfo rear;

	private CollisionResolver col;
	private MotionControl mc;

	private bool crashUp, crashDown;
    bool inited;
    /// <summary>
    /// Frame of the last forceInit, so several database updates in one frame cause a single
    /// re-init.
    /// </summary>
    int frameInited;
    string debugName;


    /// <summary>
    /// Floor of MotionControl at the last PlayerStartTransition; onlyForLevel is matched against
    /// step height minus this value.
    /// </summary>
    public int playerLevelOnStart;

    /// <summary>
    /// Step index of the watched edge, or -1 when no such edge is near the bone.
    /// </summary>
    private int _stepDown;
	private int _stepUp;
    public int stepDownHeight;
    public int stepUpHeight;
    /// <summary>
    /// x and y hold the window's two edge angles and z its width as an angle.
    /// </summary>
    private Vector3 stepDownAngle;
	private Vector3 stepUpAngle;
	private Vector2 checkMax;

	/// <summary>
	/// Cleared after a hit, so Update only resets the animator parameters until reenable runs.
	/// </summary>
	private bool check = true;

	Transform actualBone;

	/// <summary>
	/// The bone's position in step, angle and height terms, recomputed in each Update.
	/// </summary>
	RoundVector boneVector;
	float bottom;

    public bool debugCanInvoke;

    /// <summary>
    /// Step-up conditions from the last check, in this order: level filter, above bottom, below
    /// top, near first edge, near second edge.
    /// </summary>
    public bool[] debugStepUp;

    public Vector3 actualBonePosition;

	public static List<DebugLine> debugLines = new List<DebugLine> ();

	public class DebugLine
	{
		public Vector3 from;
		public Vector3 to;
		public Color color;
	}

    public enum leg{
        left,right
    }

    /// <summary>
    /// Id comes from Storable, and id 0 marks the default entry, whose editor fields are hidden
    /// through isDefaultNon.
    /// </summary>
    [Serializable]
    public class CornerCrashState : Beldera.JSONBase.Storable
    {
        [Restrict("states", RestrictDisplay.Toolbox)]
        [Inspect("isDefaultNon")]
        public string state = string.Empty;
        int _hash = 0;

        [Inspect("isDefaultNon")]
        public bool disableUp = false;
        [Inspect("isDefaultNon")]
        public bool disableDown = false;
        [Inspect("isDefaultNon")]
        public bool overwriteDefault = false;
        /// <summary>
        /// Relative step heights the checks accept; null or empty accepts any. Example: {1} with
        /// playerLevelOnStart 2 accepts a step of height 3.
        /// </summary>
        public int[] onlyForLevel;

        /// <summary>
        /// Layer 0 normalized time that must be exceeded before any check runs.
        /// </summary>
        [Descriptor("Min time to crash", "")]
        public float minTime = 0.3f;

        [Inspect("inspectCheck")]
        [DisplayAsParent(false)]
        public Setup setup;

        public CornerCrashState(Setup setup) : base ()
        {
            this.setup = setup;
        }

        /// <summary>
        /// When the base constructor leaves id at 0, the record becomes the default entry named
        /// "default", with overwriteDefault set.
        /// </summary>
        public CornerCrashState(): this(new Setup())
        {
            if (id == 0)
            {
                state = "default";
                overwriteDefault = true;
                disableDown = false;
                disableUp = false;
                _hash = 0;
            }
        }

        bool inspectCheck()
        {
            return overwriteDefault;
        }

        bool isDefault()
        {
            return id == 0;
        }

        bool isDefaultNon()
        {
            return id != 0;
        }

        /// <summary>
        /// Computed from state with Animator.StringToHash on first read and then cached; the
        /// default entry keeps 0, so it is stored in hashToId under 0.
        /// </summary>
        public int hash
        {
            get
            {
                if (_hash == 0 && id != 0)
                {
                    _hash = Animator.StringToHash(state);
                }
                return _hash;
            }
        }

        public override string ToString()
        {
            if (id == 0) return "Default";
            return string.Empty + (disableUp ? "✗" : "✓") + " ┏━┓ " + (disableDown ? "✗" : "✓") + " | " + state;
        }

        /// <summary>
        /// Choices for the state field: "default" followed by the state names the
        /// AnimatorStateSniffer singleton reports.
        /// </summary>
        System.Collections.IList states()
        {
            List<string> list = new List<string>();
            list.Add("default");
            list.AddRange(Singleton<AnimatorStateSniffer, DestroyOnLoad>.Instance.stateNames);
            return list;
        }
    }

	/// <summary>
	/// Rects are in length units: x shifts the window from the step by 0.5 plus x, y raises its
	/// bottom above the step height, and width and height size it. part chooses the bone.
	/// </summary>
	[Serializable]
	public class Setup
	{
		public Rect checkAreaUp;
		public Rect checkAreaDown;
		public PointCollisionController.IKGoal part;

		public override string ToString ()
		{
			return part.ToString ();

		}
	}

    public void Awake()
    {
        inited = false;
    }

	void OnEnable ()
    {
        init();
    }

    /// <summary>
    /// Runs once per instance; force also reloads the shared database and rebuilds hashToId.
    /// </summary>
    void init(bool force = false)
    {
        if (!inited || force)
        {
            if (col == null)
            {
                col = GameObject.FindObjectOfType<CollisionResolver>();
            }
            if (mc == null)
                mc = GetComponent<MotionControl>();

            left = new FootInfo(this, leftFoot, AvatarTarget.LeftFoot);
            right = new FootInfo(this, rightFoot, AvatarTarget.RightFoot);


            if (perStateSetup == null || force)
            {
                perStateSetup = Beldera.JSONBase.JSONBaseManager.getDatabase<CornerCrashState>();
                // Removing before adding stops repeated inits from stacking duplicate forceInit
                // listeners.
                perStateSetup.onUpdated.RemoveListener(forceInit);
                perStateSetup.onUpdated.AddListener(forceInit);

                hashToId = new Dictionary<int, int>();
                foreach (var item in perStateSetup.data)
                {
                    if (hashToId.ContainsKey(item.Value.hash))
                    {

                        Debug.LogError("already contains " + item.Value.state);
                    }
                    else
                    {
                        hashToId.Add(item.Value.hash, item.Key);
                    }
                }
            }

            // Key 0 must exist, because every lookup falls back to it.
            defaultSetup = perStateSetup.data[0].setup;
            actual = defaultSetup;
            // Unsubscribing first keeps a forced re-init from subscribing changeState twice.
            LevelOperations.Unsubscribe<PlayerStateChange>(changeState);
            LevelOperations.Unsubscribe<PlayerStartTransition>(changeState);
            Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<PlayerStateChange>(changeState);
            Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<PlayerStartTransition>(changeState);
            InvokeRepeating("rebuildCheckArea", 0.1f, 0.1f);
            inited = true;
        }
    }

    void forceInit()
    {
        // Example: two updates in frame 120; the first re-inits and records 120, and the second is
        // skipped.
        if (frameInited != Time.frameCount)
            init(true);
        frameInited = Time.frameCount;
    }

    void changeState(PlayerStateChange data)
    {
        changeState(data.hash, false);
    }

    /// <summary>
    /// Transitions pass true, so the floor is re-read as playerLevelOnStart; plain state changes
    /// keep it.
    /// </summary>
    void changeState(PlayerStartTransition data)
    {
        changeState(data.hash, true);
    }

    void updatePlayerLevel()
    {
        playerLevelOnStart = mc.floor;
    }

    /// <summary>
    /// Starts from the default entry. If the hash is known, it switches actualState and uses that
    /// entry's setup only when overwriteDefault is set and the setup is non-null.
    /// </summary>
    void changeState(int hash, bool resetLevel)
    {
        if (Application.isEditor)
        {
            try
            {
                // Editor only: looks up the state name for log messages, and logs a missing hash
                // instead of throwing.
                debugName = Singleton<AnimatorStateSniffer, DestroyOnLoad>.Instance.hash2name[hash];
            }
            catch (Exception)
            {
                Debug.LogError("Missing state " + hash + " in sniffer. Fuck....");
            }
        }

        if (resetLevel)
        {
            updatePlayerLevel();
        }
        actualState = perStateSetup.data[0];

        // Setup does not override Equals, so the check below compares references and re-resolves
        // the bone only when the setup object changed.
        Setup checkRef = actual;
        actual = actualState.setup;

        if (hashToId.ContainsKey(hash))
        {

            actualState = perStateSetup.data[hashToId[hash]];

            if (actualState.overwriteDefault)
            {
                if (actualState.setup != null)
                {
                    actual = actualState.setup;
                }
                else
                {
                    Debug.LogErrorFormat("setup of state {0} is null", actualState.state);
                    actual = perStateSetup.data[0].setup;
                }
            }
            else
            {
                actual = perStateSetup.data[0].setup;
            }
        }

        if (actual == null)
        {
            Debug.LogError("actual je null!!!!!!!!!!!!!! ");
        }
        else
        if (!actual.Equals(checkRef) || actualBone == null)
            actualBone = mc.animator.GetBoneTransform(PointCollisionController.IKConverter.toBodyBone(actual.part));

        enabled = true;
    }

    public int stepDown
    {
        get
        {
            return _stepDown;
        }
    }

    public int stepUp
    {
        get
        {
            return _stepUp;
        }
    }

    void rebuildCheckArea() {
		// Leaves the previous windows in place while MotionControl reports an incorrect angle.
		if (!mc.correctAngle)
			return;
		// Heights at the bone's step (c), the step behind it against the run direction (r) and the
		// step ahead (s).
		int cStep = mc.terrain.predictedTerrain [boneVector.step];
		int rStep = mc.terrain.predictedTerrain [CollisionResolver.normalizeStep (boneVector.step - (int)mc.direction)];
		int sStep = mc.terrain.predictedTerrain [CollisionResolver.normalizeStep (boneVector.step + (int)mc.direction)];

		// Example: direction 1, bone on step 3, r=0, c=1, s=1. Since rStep<cStep and cStep>=sStep,
		// _stepUp is 3. Neither rStep>cStep nor cStep>sStep holds, so _stepDown is -1.
		if (rStep < cStep) {
			// On a step that rises again ahead, the current step is kept only while
			// getStepPosition divided by distanceToGround plus 0.1 stays below 0.5; otherwise the
			// next step is used.
			if (cStep >= sStep || CollisionResolver.getStepPosition (boneVector.posAngle, mc.directionAngle) / (mc.distanceToGround+0.1f) < 0.5f) {
				_stepUp = CollisionResolver.normalizeStep (boneVector.step);
			} else {
				_stepUp = CollisionResolver.normalizeStep (boneVector.step + (int)mc.direction);
			}
		} else if (cStep < sStep) {
			_stepUp = CollisionResolver.normalizeStep (boneVector.step + (int)mc.direction);
		} else {
			_stepUp = -1;
		}


		// Mirrors the rising case for a drop behind the bone or ahead of it.
		if (rStep > cStep) {
			if (cStep <= sStep || CollisionResolver.getStepPosition (boneVector.posAngle, mc.directionAngle) / (mc.distanceToGround+0.1f) < 0.5f) {
				_stepDown = CollisionResolver.normalizeStep (boneVector.step - (int)mc.direction);
			} else {
				_stepDown = CollisionResolver.normalizeStep (boneVector.step);
			}
		} else if (cStep > sStep) {
			_stepDown = CollisionResolver.normalizeStep (boneVector.step);
		} else {
			_stepDown = -1;
		}


		// Up windows lie along the run direction from the step's position angle, and down windows
		// lie against it.
		stepUpAngle.z = actual.checkAreaUp.width * CollisionResolver.lengthToAngle;
		stepUpAngle.x = CollisionResolver.getPositionAngle (_stepUp) + (int)mc.direction * (0.5f + actual.checkAreaUp.x) * CollisionResolver.lengthToAngle;
		stepUpAngle.y = CollisionResolver.getPositionAngle (_stepUp) + (int)mc.direction * (0.5f + actual.checkAreaUp.x + actual.checkAreaUp.width) * CollisionResolver.lengthToAngle;

		stepDownAngle.z = actual.checkAreaDown.width * CollisionResolver.lengthToAngle;
		stepDownAngle.x = CollisionResolver.getPositionAngle (_stepDown) + (int)mc.direction * (-0.5f - actual.checkAreaDown.x) * CollisionResolver.lengthToAngle;
		stepDownAngle.y = CollisionResolver.getPositionAngle (_stepDown) + (int)mc.direction * (-0.5f - actual.checkAreaDown.x - actual.checkAreaDown.width) * CollisionResolver.lengthToAngle;

	}

	void Update() {

        // Returns before touching the animator parameters, so they keep their last values.
        if (actualBone == null)
            return;

	    actualBonePosition = actualBone.position;
		boneVector = RoundVector.FromVector (actualBone.position);

		if (check) {
			if (!(actualState.disableUp && actualState.disableDown)) {
				if (actualState.minTime < mc.animator.GetCurrentAnimatorStateInfo (0).normalizedTime && actualBone!=null) {
                    debugCanInvoke = true;

					//up
					if (_stepUp != -1 && !actualState.disableUp) {
						stepUpHeight = mc.terrain.predictedTerrain [_stepUp];
						bottom = stepUpHeight + actual.checkAreaUp.y;

						debugStepUp = new bool[] { 
                            actualState.onlyForLevel == null || actualState.onlyForLevel.Length == 0 || Beldera.ArrayUtils.Contains(actualState.onlyForLevel, stepUpHeight - playerLevelOnStart),
                            bottom < boneVector.height, boneVector.height < bottom + actual.checkAreaUp.height,
                            Mathf.Abs(Mathf.DeltaAngle (boneVector.posAngle, stepUpAngle.x)) < stepUpAngle.z,
                            Mathf.Abs(Mathf.DeltaAngle (boneVector.posAngle, stepUpAngle.y)) < stepUpAngle.z };


						// The angle tests require being within z of both edges. Because the edges
						// lie one width apart, this means strictly between them.
						if ((actualState.onlyForLevel == null || actualState.onlyForLevel.Length == 0 || Beldera.ArrayUtils.Contains (actualState.onlyForLevel, (stepUpHeight-playerLevelOnStart))) && bottom < boneVector.height && boneVector.height < bottom + actual.checkAreaUp.height &&
                            Mathf.Abs (Mathf.DeltaAngle (boneVector.posAngle, stepUpAngle.x)) < stepUpAngle.z && 
							Mathf.Abs (Mathf.DeltaAngle (boneVector.posAngle, stepUpAngle.y)) < stepUpAngle.z) {
							CLogger.LogFormat<CornerCrashChecker> ("called up in state {1}, {0}", actualState.state, debugName);
							crashUp = true;
							check = false;
							Invoke ("reenable", 0.3f);
                            // Left foot or hand parts send -1 and other parts send 1. The value
                            // lasts one frame, because the next Update, with check cleared, writes
                            // 0.
                            mc.mp.SetInteger(mc.mp.cornerCrash, actual.part == PointCollisionController.IKGoal.LeftFoot || actual.part == PointCollisionController.IKGoal.LeftHand ? -1 : 1);
							return;
						}
					}
					//down
					if (_stepDown != -1 && !actualState.disableDown) {
                        stepDownHeight = mc.terrain.predictedTerrain [_stepDown];
						// Bottom of the down window: step height plus checkAreaDown.y.
						float top = mc.terrain.predictedTerrain [_stepDown] + actual.checkAreaDown.y;
						if ((actualState.onlyForLevel == null || actualState.onlyForLevel.Length == 0 || Beldera.ArrayUtils.Contains (actualState.onlyForLevel, stepDownHeight-playerLevelOnStart)) && top < boneVector.height && boneVector.height < top + actual.checkAreaDown.height &&
						    Mathf.Abs (Mathf.DeltaAngle (boneVector.posAngle, stepDownAngle.x)) < stepDownAngle.z &&
						    Mathf.Abs (Mathf.DeltaAngle (boneVector.posAngle, stepDownAngle.y)) < stepDownAngle.z) {
							crashDown = true;
							check = false;
							Invoke ("reenable", 0.3f);
							CLogger.LogFormat<CornerCrashChecker> ("called down in state {1}, {0}", actualState.state, debugName);
                            mc.mp.SetInteger(mc.mp.cornerFall, actual.part == PointCollisionController.IKGoal.LeftFoot || actual.part == PointCollisionController.IKGoal.LeftHand ? -1 : 1);
							return;
						}
					}
					// No hit: both flags clear, and the animator parameters stay as they are.
					crashUp = false;
					crashDown = false;
					return;
				}
			}
		}
        // Reached while paused, when both directions are disabled, or before minTime; both
        // parameters drop back to 0.
        debugCanInvoke = false;
		mc.mp.SetInteger (mc.mp.cornerCrash, 0);
		mc.mp.SetInteger (mc.mp.cornerFall, 0);

	}

	void resetCount() {
		crashUp = false;
		crashDown = false;
	}

	/// <summary>
	/// Invoked 0.3 s after a hit to resume checking.
	/// </summary>
	void reenable() {
		check = true;
		enabled = true;
	}

	/// <summary>
	/// Draws each active window as a box spanning its edge angles and its height; red or magenta
	/// while checks can fire, gray otherwise.
	/// </summary>
	void OnDrawGizmos ()
	{
		if (!Application.isPlaying)
			return;
		if (_stepDown != -1) {
			Gizmos.color = debugCanInvoke ? Color.red : Color.gray;
			Vector3 a = CollisionResolver.toWorldPos (stepDownAngle.x, mc.terrain.predictedTerrain [_stepDown] + actual.checkAreaDown.y);
			Vector3 b = CollisionResolver.toWorldPos (stepDownAngle.y, mc.terrain.predictedTerrain [_stepDown] + actual.checkAreaDown.y);

			Vector3 c = a + Vector3.up * actual.checkAreaDown.height;
			Vector3 d = b + Vector3.up * actual.checkAreaDown.height;

			Gizmos.DrawLine (a, b);
			Gizmos.DrawLine (b, d);
			Gizmos.DrawLine (d, c);
			Gizmos.DrawLine (c, a);
		}


		if (_stepUp != -1) {
			Gizmos.color = debugCanInvoke ? Color.magenta : Color.gray;
			Vector3 a = CollisionResolver.toWorldPos (stepUpAngle.x, mc.terrain.predictedTerrain [_stepUp] + actual.checkAreaUp.y);
			Vector3 b = CollisionResolver.toWorldPos (stepUpAngle.y, mc.terrain.predictedTerrain [_stepUp] + actual.checkAreaUp.y);

			Vector3 c = a + Vector3.up * actual.checkAreaUp.height;
			Vector3 d = b + Vector3.up * actual.checkAreaUp.height;

			Gizmos.DrawLine (a, b);
			Gizmos.DrawLine (b, d);
			Gizmos.DrawLine (d, c);
			Gizmos.DrawLine (c, a);
		}

	}
}

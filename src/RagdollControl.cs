/*
 * Switches a character between Animator-driven motion and physics ragdoll, and back. enableRagdoll
 * flips the bone rigidbodies, colliders, Animator, MotionControl, collision points and the physics
 * step together, and pushes bones with the collision points' last movement. When leaving ragdoll
 * it records the root position and every bone rotation and starts a timer that LateUpdate checks
 * against blendSpeed. Start must run first, since it fetches the sibling components and sizes the
 * arrays that enableRagdoll writes into.
 */
using AdvancedInspector;
using UnityEngine;

public class RagdollControl : MonoBehaviour {

    public bool enable = false;

    bool state = false;

    [Expandable(false)]
    [Group("Nastaveni")]
    public Rigidbody[] bones;

    Transform[] _bones;

    [HideInInspector]
    public Animator animator;

    [HideInInspector]
    public MotionControl mc;

    [HideInInspector]
    public PointCollisionController controller;

    [Group("Nastaveni")]
    [Expandable(false)]
    public Transform scaleObject;
    [Expandable(false)]
    [Group("Nastaveni")]
    public Transform root;

    [Group("Nastaveni", 1, 1, 0, 0.3f)]
    public float blendSpeed = 0.5f; //how long blending from ragdoll to animation takes

    [Expandable(false)]
    [Group("Nastaveni")]
    public float maxRagdollForce = 2;

    [Group("Nastaveni"), Descriptor("Multiplikator sily", "")]
    public float force = 0.3f;

    Vector3[] lastBonesMove;
    Vector3[] lastBonesTorque;

    public float ragdollFps = 60;
    public float normalFps = 20;

    void Reset()
    {
        // Unity calls this when the component is added or reset in the editor; it fills bones with
        // every Rigidbody in the scene.
        bones = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
    }

    void Start()
    {
        lastBonesMove = new Vector3[bones.Length];
        lastBonesTorque = new Vector3[bones.Length];

        animator = gameObject.GetComponent<Animator>();
        controller = gameObject.GetComponent<PointCollisionController>();
        mc = gameObject.GetComponent<MotionControl>();

        // Every transform under root, root included; storedBones uses the same order, so index u
        // in enableRagdoll matches this array.
        allBones = root.GetComponentsInChildren<Transform>();
        storedBones = new Quaternion[allBones.Length];

        _bones = new Transform[bones.Length];
        for (int i = 0; i < bones.Length; i++)
        {
            _bones[i] = bones[i].gameObject.transform;
            // While animated, bodies stay kinematic and colliders stay triggers, not pushing
            // against the world.
            bones[i].isKinematic = true;
            bones[i].GetComponent<Collider>().isTrigger = true;
        }

        originalParent = root.parent;

        enableRagdoll(false);
    }

    Transform[] allBones;
    Quaternion[] storedBones;
    Vector3 storedPos;
    [HideInInspector]
    public float blendStart;
    bool doBlend = false;
    bool applyForce = false;

    Transform originalParent;

    bool actualStatus = false;
	
    public void enableRagdoll(bool status)
    {
        // Repeated calls with the current state do nothing, so the force and parent changes below
        // happen once per switch.
        if (actualStatus == status)
        {
            return;
        }

        actualStatus = status;
        controller.disablePoints = status;

        animator.enabled = !status;

        // With the defaults this gives 1/60 s while ragdolled and 1/20 s while animated.
        TimeScaler.SetFixedDelta(status ? (1.0f/ragdollFps) : (1.0f / normalFps));

        if (status)
        {
            // Saved on each switch so that the restore on the way back puts root under the parent
            // it had at that moment.
            originalParent = root.parent;
            root.SetParent(null);
            // Re-enabled so that LateUpdate keeps running.
            this.enabled = true;
        }
        else
        {
            root.SetParent(originalParent);
            root.localPosition = Vector3.zero;
        }

        mc.enabled = !status;

        foreach (Rigidbody r in bones)
        {
            // Speeds are cleared before the kinematic flag changes so bones start from rest, not
            // with leftover motion.
            r.velocity = Vector3.zero;
            r.angularVelocity = Vector3.zero;

            r.isKinematic = !status;
            r.AddForce(Vector3.zero, ForceMode.VelocityChange);
            r.AddTorque(Vector3.zero, ForceMode.VelocityChange);

            r.GetComponent<Collider>().isTrigger = !status;
        }

        // Runs on both switches; points that have a nearby body and were not corrected pass their
        // last movement on as a velocity change.
        foreach(PointCollisionController.Point p in controller.parts)
        {
            if(p.nearRigidbody != null && !p.lastData.corrected)
            {
                Vector3 move = p.lastMove;
                move /= Time.unscaledDeltaTime;
                // For example, a lastMove of 0.05 over 0.02 s gives 2.5, clamped to 2 with
                // maxRagdollForce 2.
                move = Vector3.ClampMagnitude(move, maxRagdollForce);
                p.nearRigidbody.AddForceAtPosition(move, p.point.position, ForceMode.VelocityChange);
            }
        }

        ColumnQueue[] activeFallings = Level.Instance.terrain.activeColumns.activeFallings;
        ColumnStack[] lastStayHandlers = Level.Instance.terrain.activeColumns.lastStayHandlers;
        if(activeFallings != null)
        {
            for (int i = 0; i < activeFallings.Length; i++)
            {
                // Expects lastStayHandlers to be at least as long as activeFallings.
                if (lastStayHandlers[i].Peek() != null)
                {
                    lastStayHandlers[i].Peek().SetTrigger(!status);
                }
            }
        }

        this.state = status;
        this.enable = status;
        if (!status)
        {
            // World position and rotations are taken after root is reattached, as the starting
            // pose for the timed window.
            storedPos = root.transform.position;
            int u = 0;
            foreach (Transform t in allBones)
            {
                storedBones[u] = t.rotation;
                u++;
            }
            blendStart = Time.time;
            doBlend = true;
        }
    }

    void LateUpdate()
    {
        if (doBlend && Time.time-blendStart <= blendSpeed)
        {
            int b = 0;
            foreach (Transform t in allBones)
            {
                b++;
            }
        }
        else
        {
            // Cleared once more than blendSpeed seconds have passed since blendStart.
            doBlend = false;
        }
    }
}

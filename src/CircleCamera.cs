/*
 * Drives a camera that orbits the origin on a circle, keeping the player in view from a set
 * distance. Each LateUpdate it places the camera either from the player's angle and floor or from
 * mouse and touch dragging, then updates the setup's offset amount. When the setup's target blend
 * changes, it runs an eased blend between two camera setups. References come from Level.Instance
 * in Awake, so Level must exist before this component wakes.
 */
using UnityEngine;
using AdvancedInspector;

[RequireComponent(typeof(Camera))]
public class CircleCamera : Singleton<CircleCamera>
{
    /// <summary>
    /// When set, Start leaves the starting height and floor values untouched.
    /// </summary>
    [ReadOnlyAttribute]
    public bool setBytutorial;
    public float aspectWiderThan = 1.95f;
    public float fovChange = 2f;
    [SerializeField]
    public CameraSetupBlender setup;
    public bool dragCamera;
    public bool offsetByDirection = true;
    /// <summary>
    /// Angle offset in degrees added to the orbit angle, recomputed in every cameraByTarget call.
    /// </summary>
    private float actualOfsset;
    /// <summary>
    /// Floor the camera height follows; it changes only under the rules at the end of
    /// cameraByTarget.
    /// </summary>
    public float currenttarget;
    public float targetupdate = 10f;
    public float newtarget;
    public float lastCameraDeg;
    public float smoothSpeed;
    private int circleSteps;
    public float zomInAmount = 1f;
    public bool angleLerping = true;
    /// <summary>
    /// Animator with id "gui", fetched in Start and used to run setup blends.
    /// </summary>
    private ValueAnimator.ValAnimator animator;
    private Camera cam;
    private CameraShake shaker;
    private bool offsetAmountCheck;
    private float targetOffsetAmount;
    private float targetOffsetSpeed;
    /// <summary>
    /// True while a blend animation runs, so LateUpdate starts only one at a time.
    /// </summary>
    private bool cameraInBlend;

    public Transform player;
    public MotionControl mc;

    private Vector2 lastMousePosition = Vector2.zero;
    public float dragSmoothing = 0.3f;
    public bool lerpAsNumber;
    public Transform zeroChanger;
    /// <summary>
    /// Writes the new setup into the slot that is not currently targeted and points targetBlend at
    /// it. LateUpdate then notices blend differs from targetBlend and animates toward it. With
    /// targetBlend 0, the camera goes into slot 1 and targetBlend becomes 1.
    /// </summary>
    public void BlendCamera(CameraSetup camera, float time = 1)
    {
        int target = setup.targetBlend.Approximately(0f) ? 1 : 0;
        setup.camera[target] = camera;
        setup.blendDuration = time;
        setup.targetBlend = target;
    }
    void Awake()
    {
        shaker = GetComponent<CameraShake>();
        mc = Level.Instance.Mc;
        player = Level.Instance.playerTr;
        circleSteps = Level.Instance.circleSteps;
        cam = GetComponent<Camera>();
    }
    void Start()
    {
        // Unless the tutorial set the height, the camera starts 40 units up and its floor level
        // starts at setup.initHeight.
        animator = ValueAnimator.ValAnimator.GetById("gui");
        if (!setBytutorial)
        {
            Vector3 targetPos = transform.position;
            targetPos.y = 40f;
            transform.position = targetPos;
            newtarget = 40f;
            currenttarget = setup.initHeight;
            level = setup.initHeight;
        }
        LevelOperations.Instance.subscribe<TerrainChanged>(checkWallInFront, Level.Instance.player);
    }
    void ShakeEnd()
    {

    }
    private void checkWallInFront()
    {
        // The flag becomes true when the second entry of the predicted terrain is above zero.
        offsetAmountCheck = Level.Instance.Mc.terrain.localPredictedTerrain[1] > 0;
    }
    /// <summary>
    /// Snaps the angle and floor with no smoothing. The offset amount is then set straight to 0.85.
    /// </summary>
    public void ForceCameraUpdate()
    {
        cameraByTarget(false);
        resolvePosition(true);
    }
    void LateUpdate()
    {
        // Skips the first frame after load and any frame with more than 0.4 s of unscaled time, so
        // the smoothing steps below do not jump after a stall.
        if (Time.timeSinceLevelLoad == 0 || Time.unscaledDeltaTime > 0.4f)
        {
            return;
        }
        if (dragCamera)
        {
            cameraByDrag();
        }
        else
        {
            cameraByTarget(angleLerping);
        }
        resolvePosition();

        if (!setup.blend.Approximately(setup.targetBlend) && !cameraInBlend)
        {
            cameraInBlend = true;
            float initBlend = setup.blend;
            // exactCamera stays -1 for the whole blend. The completion callback sets it to the
            // rounded blend, 0 or 1.
            setup.exactCamera = -1;
            animator.addAnimation(transform, delegate (ValueAnimator.Data context) {
                setup.blend = Mathf.Lerp(initBlend, setup.targetBlend, context.progress);
            }, setup.blendDuration, delegate {
                setup.exactCamera = Mathf.RoundToInt(setup.blend);
                cameraInBlend = false;
            }, 1, ValueAnimator.AnimatorCurve.SmoothestEaseInOut);
        }
    }

    private void resolvePosition(bool forceUpdate = false)
    {
        // Only the positive parts of the two structure values count. A zero sum becomes 0.001 to
        // avoid dividing by zero.
        float sum = Mathf.Max(0, mc.terrain.structure[0]) + Mathf.Max(0, mc.terrain.structure[1]);
        if (sum == 0)
        {
            sum = 0.001f;
        }
        // The target offset is 70% from terrain distance and 30% from speed, so it lies between 0
        // and 1. For example, a distance of 6 with a sum of 2 gives 6/6 - 0.3 = 0.7, times 0.7 =
        // 0.49. A speed of 0 adds 0.3 * 0.5 = 0.15, for 0.64 in total.
        setOffsetAmount(Mathf.Clamp01(Mathf.Min(mc.terrain.distance, mc.terrain.distanceToActive) / (3f * sum) - 0.3f) * 0.7f + 0.3f * Mathf.Clamp01(mc.realSpeed / 5f + 0.5f), 3f);
        if (!0f.Approximately(targetOffsetSpeed))
        {
            // Moves toward the target at 3 units per second. The speed resets to 0 once the target
            // is reached.
            setup.offsetAmount = Mathf.MoveTowards(setup.offsetAmount, targetOffsetAmount, Time.deltaTime * targetOffsetSpeed);
            if (setup.offsetAmount.Approximately(targetOffsetAmount))
            {
                targetOffsetSpeed = 0f;
            }
        }
        if (forceUpdate)
        {
            setup.offsetAmount = 0.85f;
            targetOffsetSpeed = 0f;
        }
    }

    public void setOffsetAmount(float amount, float speed)
    {
        targetOffsetAmount = amount;
        targetOffsetSpeed = speed;
    }
    private Vector3 modifyZero(Vector3 value)
    {
        value.y += zeroChanger.position.y;
        return value;
    }
    private float modifyZero(float value)
    {
        return value + zeroChanger.position.y;
    }
    /// <summary>
    /// Lets the inspector place the camera at once. It calls Awake first to fill the references.
    /// </summary>
    [Inspect]
    public void SetCamera()
    {
        Awake();
        cameraByTarget(false, true);
    }
    void cameraByTarget(bool angleLerp = true, bool immediately = false)
    {
        // Turns the player's angle into the yaw that faces the player, then adds the directional
        // offset. With cameraOfsset 2 and 60 circle steps, the offset is 1 degree. It is negated
        // unless the direction is Left.
        float positionAngle = -mc.positionAngle - 90;
        actualOfsset = setup.cameraOfsset * 30f / (circleSteps);
        if (mc.direction != MotionControl.Direction.Left && offsetByDirection)
        {
            actualOfsset = -actualOfsset;
        }
        positionAngle += actualOfsset;
        if (angleLerp)
        {
            // LerpAngle takes the short way across the 0/360 wrap, while plain Lerp treats the
            // angle as an ordinary number.
            if (lerpAsNumber)
            {
                positionAngle = Mathf.Lerp(lastCameraDeg, positionAngle, immediately ? 1 : Time.deltaTime * smoothSpeed);
            }
            else
            {
                positionAngle = Mathf.LerpAngle(lastCameraDeg, positionAngle, immediately ? 1 : Time.deltaTime * smoothSpeed);
            }
        }
        lastCameraDeg = positionAngle;
        // The camera sits on a circle of radius setup.distance around the origin, rotated by the
        // yaw.
        Vector3 cameraPos = Quaternion.Euler(0f, positionAngle, 0f) * new Vector3(0f, player.position.y, -setup.distance);
        cam.fieldOfView = setup.fov;
        // Screens no wider than aspectWiderThan get fovChange extra degrees of field of view.
        if (cam.aspect <= aspectWiderThan)
        {
            cam.fieldOfView += fovChange;
        }
        if (angleLerp)
        {
            // Each frame the height moves at most 10% of the way to currenttarget, even when
            // immediately is set.
            level = Mathf.Lerp(level, currenttarget, Mathf.Min(immediately ? 1 : 4f * Time.deltaTime, 0.1f));
        }
        else
        {
            level = currenttarget;
        }
        cameraPos.y = level + setup.height + zeroChanger.position.y;
        transform.position = cameraPos;
        transform.LookAt(Vector3.zero + Quaternion.Euler(0f, positionAngle, 0f) * new Vector3((int)(offsetByDirection ? mc.direction : MotionControl.Direction.Left) * setup.horizontal, cameraPos.y + setup.angle, 0));
        // The camera rises only after the floor has differed for over 1.3 s, but it drops at once.
        // Climbing one floor waits about 1.3 s; falling follows in the same frame.
        newtarget = Mathf.Round(player.position.y) + Level.Instance.terrain.fakeFloorCount;
        if (newtarget != currenttarget)
        {
            targetupdate += Time.deltaTime;
            if (targetupdate > 1.3f || newtarget < currenttarget)
            {
                currenttarget = newtarget;
            }
        }
        else
        {
            targetupdate = 0;
        }

    }
    void cameraByDrag()
    {
        // The mouse delta is taken against the previous frame. Vector2.zero marks that no button
        // was held, so the first pressed frame gives a zero delta.
        Vector2 touch = new Vector2();
        if (Input.GetMouseButton(0))
        {
            if (lastMousePosition == Vector2.zero)
            {
                lastMousePosition = Input.mousePosition;
            }
            touch = ((Vector2)Input.mousePosition - lastMousePosition);
            lastMousePosition = Input.mousePosition;
        }
        else
        {
            lastMousePosition = Vector2.zero;
        }
        if (Input.touchCount > 0)
        {
            // A moving first touch replaces the mouse delta.
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                touch = Input.GetTouch(0).deltaPosition;
            }
        }
        Vector3 camerEuler = transform.eulerAngles;

        // A drag across the full screen width maps to 400 degrees of yaw. This is smoothed with an
        // unscaled-time lerp into lastChange.
        lastChange = Mathf.Lerp(lastChange, (touch.x / Screen.width * 400f), 4 * Time.unscaledDeltaTime);
        camerEuler.y += lastChange;


        Vector3 outputVec = Quaternion.Euler(0f, camerEuler.y, 0f) * new Vector3(0f, transform.position.y, -setup.distance);
        transform.position = outputVec;
        transform.LookAt(Vector3.zero);
        // After LookAt aims the camera at the origin, the pitch is forced to setup.angle.
        camerEuler = transform.localEulerAngles;
        camerEuler.x = setup.angle;
        transform.localEulerAngles = camerEuler;
    }
    float level;
    float lastChange;
}

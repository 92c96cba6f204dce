using UnityEngine;
using Gesturator;

/// <summary>
/// The runner on the ring tower. Its own kinetic speed carries it round the tower (the engine gives no root
/// motion): it climbs one-row steps by itself while running, stops at higher walls and at falling pieces in its
/// way, and falls down to lower columns. A chosen gesture plays its animator state, which carries the runner
/// the gesture's columns ahead onto that column (climb, jump). Each state change is told through
/// PlayerStartTransition and PlayerStateChange; the body points go through the PointCollisionController.
/// </summary>
[RequireComponent(typeof(Animator))]
public class MotionControl : MonoBehaviour
{
    public enum Direction { Left = -1, Right = 1 }

    public const string IdleState = "Idle";
    public const string RunState = "Run";
    public const string FallState = "Fall";
    public const string DieState = "Die";
    static readonly int idleHash = Animator.StringToHash(IdleState);
    static readonly int runHash = Animator.StringToHash(RunState);
    static readonly int fallHash = Animator.StringToHash(FallState);
    static readonly int dieHash = Animator.StringToHash(DieState);

    public Animator animator;
    public PointCollisionController controller;
    public PredictionCircleTerrainScanner terrain;
    public CollisionResolver col;
    public GesturatorRoot gesture;
    /// <summary>
    /// The feet, the head and the runner's own transform.
    /// </summary>
    public Transform reference, head, plTrans;
    public MotionParam mp;

    public int stepCorrected;
    public int floor;
    public Vector3 localMove;
    public float realSpeed, realSpeedSmoothed, animatorSpeed = 1;
    public Vector3 massDirectionSmoothed;
    public int actualState;
    public bool inWalkRun = true, disableMove, overrideMove;
    public Vector3 overridedDeltaPosition;

    public float runSpeed = 4;
    public float acceleration = 12;
    public float gravityForce = 20;
    public float climbSpeed = 4;
    public float jumpHeight = 1;
    /// <summary>
    /// Half the body's length along the run: the runner stops this far before a wall.
    /// </summary>
    public float bodyHalfWidth = 0.25f;
    public float bodyHeight = 1.6f;

    MotionControlData d = new MotionControlData() { direction = Direction.Right, directionAngle = 90, correctAngle = true, gravity = true, kineticSpeed = true };
    MotionControlData pending;
    bool hasPending;
    float forcedSpeed = -1;
    float verticalSpeed;
    float radius;
    bool timed;
    float timedTime, timedLength, fromAngle, toAngle, fromY;
    int toStep;
    bool carries;

    public MotionControlData data
    {
        get { return d; }
        set { pending = value; hasPending = true; }
    }
    public Direction direction { get { return d.direction; } set { d.direction = value; } }
    public float directionAngle { get { return d.directionAngle; } set { d.directionAngle = value; } }
    public float positionAngle { get { return d.positionAngle; } set { d.positionAngle = value; } }
    public float stepPosition { get { return d.stepPosition; } set { d.stepPosition = value; } }
    public float distanceToGround { get { return d.distanceToGround; } set { d.distanceToGround = value; } }
    public float speed { get { return d.speed; } set { d.speed = value; } }
    public bool isRunning { get { return d.isRunning; } set { d.isRunning = value; } }
    public bool correctAngle { get { return d.correctAngle; } set { d.correctAngle = value; } }
    public bool gravity { get { return d.gravity; } set { d.gravity = value; } }
    public Alignator alignData { get { return d.alignData; } set { d.alignData = value; } }

    void Awake()
    {
        animator = GetComponent<Animator>();
        controller = GetComponent<PointCollisionController>();
        terrain = GetComponent<PredictionCircleTerrainScanner>();
        col = FindObjectOfType<CollisionResolver>();
        plTrans = transform;
        if (reference == null) reference = transform;
        if (head == null) head = transform;
        mp = new MotionParam(animator);
    }

    void OnEnable()
    {
        // A replay sets data and switches the component off and on to start from it.
        if (hasPending)
        {
            d = pending;
            hasPending = false;
            timed = false;
            if (radius > 0)
                transform.position = CollisionResolver.toWorldPos(d.positionAngle, transform.position.y, radius);
        }
    }

    void Start()
    {
        radius = Level.Instance.radius;
        Vector3 p = transform.position;
        float angle = new Vector2(p.x, p.z).sqrMagnitude > 0.01f ? CollisionResolver.getPositionAngle(p) : CollisionResolver.getPositionAngle(0);
        transform.position = CollisionResolver.toWorldPos(angle, p.y, radius);
        measure(Vector3.zero, 1);
        setState(idleHash);
    }

    Level level { get { return Level.Instance; } }

    int ground(int step)
    {
        return level.terrain.stayTerrain[CollisionResolver.normalizeStep(step)];
    }

    /// <summary>
    /// Height of the landed blocks under the runner's body: the higher of the columns under its two ends.
    /// </summary>
    float support(float angle)
    {
        float half = bodyHalfWidth * CollisionResolver.lengthToAngle;
        return Mathf.Max(ground(CollisionResolver.getStep(angle - half)), ground(CollisionResolver.getStep(angle + half))) * level.blockHeight;
    }

    static bool isBaseState(int hash)
    {
        return hash == idleHash || hash == runHash || hash == fallHash || hash == dieHash;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (dt <= 0)
            return;
        if (forcedSpeed >= 0)
        {
            speed = forcedSpeed;
            forcedSpeed = -1;
        }
        else
        {
            speed = Mathf.MoveTowards(speed, isRunning && actualState != dieHash ? runSpeed : 0, acceleration * dt);
        }
        Vector3 start = transform.position;
        Vector3 target;
        if (overrideMove)
            target = start + overridedDeltaPosition;
        else if (timed)
            target = timedMove(dt);
        else
            target = walk(start, dt);
        Vector3 move = target - start;
        if (controller != null && controller.enabled && !controller.disablePoints && controller.parts != null)
        {
            controller.alignHand = d.snapHands;
            controller.alignFoot = d.snapFoots;
            foreach (PointCollisionController.Point p in controller.parts)
                p.positionBeforeIk = p.point.position;
            move = controller.calculateMove(move);
        }
        transform.position = start + move;
        measure(move, dt);
        if (timed && timedTime >= timedLength)
            endTimed();
        if (!timed && actualState != dieHash)
            setState(distanceToGround > 0.5f * level.blockHeight ? fallHash : isRunning ? runHash : idleHash);
    }

    /// <summary>
    /// Where the runner's own speed takes it this frame.
    /// </summary>
    Vector3 walk(Vector3 start, float dt)
    {
        float bh = level.blockHeight;
        int dir = (int)direction;
        float angle = positionAngle;
        float y = start.y;
        int step = CollisionResolver.getStep(angle);
        bool climbing = false;
        if (!disableMove && d.kineticSpeed && speed > 0)
        {
            float next = angle + dir * speed * dt * CollisionResolver.lengthToAngle;
            int leadStep = CollisionResolver.getStep(next + dir * bodyHalfWidth * CollisionResolver.lengthToAngle);
            if (leadStep != step)
            {
                float rise = ground(leadStep) * bh - y;
                bool falling = col.isInFallingTerrain(leadStep, y + 0.1f) || col.isInFallingTerrain(leadStep, y + bodyHeight * 0.75f);
                if (rise > 0.01f || falling)
                {
                    next = CollisionResolver.getPositionAngle(step) + dir * (level.angleStep * 0.5f - (bodyHalfWidth + 0.01f) * CollisionResolver.lengthToAngle);
                    if (rise > bh + 0.01f || falling)
                    {
                        speed = 0;
                        isRunning = false;
                    }
                    else
                    {
                        climbing = true;
                        y = Mathf.MoveTowards(y, ground(leadStep) * bh, climbSpeed * dt);
                    }
                }
            }
            angle = next;
        }
        float groundY = support(angle);
        if (y > groundY && !climbing)
        {
            if (gravity)
            {
                verticalSpeed -= gravityForce * dt;
                y = Mathf.Max(groundY, y + verticalSpeed * dt);
            }
        }
        else if (y < groundY)
        {
            y = groundY;
        }
        if (y <= groundY || climbing)
            verticalSpeed = 0;
        return CollisionResolver.toWorldPos(angle, y, radius);
    }

    /// <summary>
    /// The path of a gesture's state: an arc from where it started to the middle of the destination column.
    /// </summary>
    Vector3 timedMove(float dt)
    {
        timedTime += dt;
        float t = Mathf.Clamp01(timedTime / timedLength);
        if (!carries)
            return transform.position;
        float toY = ground(toStep) * level.blockHeight;
        float y = Mathf.Lerp(fromY, toY, t) + jumpHeight * level.blockHeight * Mathf.Sin(t * Mathf.PI);
        return CollisionResolver.toWorldPos(Mathf.Lerp(fromAngle, toAngle, t), y, radius);
    }

    void endTimed()
    {
        timed = false;
        d.newgesture = false;
        verticalSpeed = 0;
        Vector3 p = transform.position;
        float groundY = support(positionAngle);
        if (p.y < groundY)
            transform.position = new Vector3(p.x, groundY, p.z);
        mp.SetInteger(mp.gesture, 0);
        measure(Vector3.zero, 1);
    }

    /// <summary>
    /// Reads the runner's place on the ring after a move and turns it along the run.
    /// </summary>
    void measure(Vector3 move, float dt)
    {
        Vector3 p = transform.position;
        positionAngle = CollisionResolver.getPositionAngle(p);
        stepCorrected = CollisionResolver.getStep(positionAngle);
        stepPosition = CollisionResolver.getStepPosition(positionAngle, directionAngle);
        distanceToGround = p.y - support(positionAngle);
        if (distanceToGround < 0.05f)
            floor = CollisionResolver.heightToStepHeight(p.y + 0.01f);
        if (correctAngle)
        {
            float rad = positionAngle * Mathf.Deg2Rad;
            transform.rotation = Quaternion.LookRotation(new Vector3(-Mathf.Sin(rad), 0, Mathf.Cos(rad)) * (int)direction, Vector3.up);
        }
        localMove = transform.InverseTransformDirection(move);
        realSpeed = new Vector3(move.x, 0, move.z).magnitude / dt;
        realSpeedSmoothed = Mathf.Lerp(realSpeedSmoothed, realSpeed, Mathf.Min(1, dt * 5));
        massDirectionSmoothed = Vector3.Lerp(massDirectionSmoothed, move / dt, Mathf.Min(1, dt * 5));
        animatorSpeed = animator.speed;
    }

    /// <summary>
    /// Plays a state, telling of the transition first and of the new state after.
    /// </summary>
    public void setState(string state)
    {
        timed = false;
        setState(Animator.StringToHash(state));
    }

    void setState(int hash)
    {
        if (hash == actualState)
            return;
        LevelOperations.Instance.call(new PlayerStartTransition(hash), gameObject);
        animator.CrossFade(hash, 0.1f);
        actualState = hash;
        inWalkRun = hash == idleHash || hash == runHash;
        LevelOperations.Instance.call(new PlayerStateChange(hash), gameObject);
    }

    /// <summary>
    /// A chosen, allowed gesture: the run goes on (or starts) and the gesture's state plays.
    /// </summary>
    public void newGesture(Gesture g)
    {
        if (actualState == dieHash || !enabled)
            return;
        mp.SetInteger(mp.gesture, g.gesture);
        d.newgesture = true;
        LevelOperations.Instance.call(new Newgesture(g.gesture), gameObject);
        isRunning = true;
        if (g.destinationState == 0)
            return;
        if (isBaseState(g.destinationState))
        {
            timed = false;
            setState(g.destinationState);
            mp.SetInteger(mp.gesture, 0);
            return;
        }
        timed = false;
        setState(g.destinationState);
        timed = true;
        timedTime = 0;
        timedLength = Mathf.Max(0.05f, animator.GetCurrentAnimatorStateInfo(0).length / Mathf.Max(0.01f, animator.speed));
        carries = g.stepAfterState != 0;
        fromAngle = positionAngle;
        fromY = transform.position.y;
        toStep = CollisionResolver.normalizeStep(stepCorrected + (int)direction * g.stepAfterState);
        toAngle = fromAngle + Mathf.DeltaAngle(fromAngle, CollisionResolver.getPositionAngle(toStep));
    }

    public void setSpeed(float speed)
    {
        this.speed = speed;
    }

    /// <summary>
    /// Holds the speed at the value for this frame.
    /// </summary>
    public void setForceSpeed(float speed)
    {
        forcedSpeed = speed;
    }

    /// <summary>
    /// Turns the run round; without updateDirection only the body is turned along the current direction.
    /// </summary>
    public void turn(bool updateDirection = true)
    {
        if (updateDirection)
        {
            direction = direction == Direction.Left ? Direction.Right : Direction.Left;
            directionAngle = 90 * (int)direction;
        }
        measure(Vector3.zero, 1);
    }
}

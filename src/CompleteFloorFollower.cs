/*
 * Raises an environment object into view and keeps it at the highest completed physical floor plus
 * offset. It does this by animating its local height whenever a TerrainFloorCompleted event
 * arrives while it is visible. show places the object initOffset below the target height and
 * animates it up by that amount. hide animates it down by initOffset and then deactivates the
 * GameObject. init runs once, from either Start or show, and both subscribes to the event and
 * resolves the animator by id.
 */
using UnityEngine;
using ValueAnimator;
using AdvancedInspector;

public class CompleteFloorFollower : ScenePart
{
    public string valAnimatorId;
    private ValAnimator valAnimator;
    public float speed = 1f;
    public float offset;
    public float initOffset = 2f;
    [SerializeField]
    public AnimationCurve curve;
    public UnityEngine.Events.UnityEvent onShow = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent onHide = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent onMove = new UnityEngine.Events.UnityEvent();
    /// <summary>
    /// Last height animated to. The large negative start lets the first update through.
    /// </summary>
    private float lastPos = -10000;
    private bool inited;
    private bool visible;
    
    void Start()
    {
        init();
    }
    private void init()
    {
        if (inited)
        {
            return;
        }
        LevelOperations.Instance.subscribe<TerrainFloorCompleted>(UpdatePosition);
        valAnimator = ValAnimator.GetById(valAnimatorId);

        inited = true;

        // An object initialised in the first frame shows itself straight away.
        if (Time.frameCount <= 1)
        {
            show();
        }
    }

    private void UpdatePosition(TerrainFloorCompleted data)
    {
        if (visible)
        {
            float setPos = Level.Instance.terrain.maxFloorPhysic + offset;
            // A repeated event for the same height causes no new animation and no onMove call.
            if (lastPos.Approximately(setPos))
            {
                return;
            }
            valAnimator.addAnimation(transform, new LocalPostion(new Vector3(transform.localPosition.x, setPos, transform.localPosition.z)), speed * TimeScaler.Instance.enviromentTimeScale, null, 0f, new CustomAnimationCurve(curve));
            onMove.Invoke();
            lastPos = setPos;
            PridaVia.CLogger.LogFormat("#enviroment# move {0} to floor {1}", name, data.physicFloor);
        }
    }
    [Inspect]
    override public void hide()
    {
        visible = false;
        if (transform != null && valAnimator != null)
            valAnimator.addAnimation(transform, new LocalPostion(transform.localPosition - Vector3.up * initOffset), speed * TimeScaler.Instance.enviromentTimeScale, Disable, 1f, new CustomAnimationCurve(curve));
        onHide.Invoke();
    }
    [Inspect]
    override public void show()
    {
        // A second show while already visible does nothing.
        if (visible)
        {
            return;
        }
        visible = true;
        init();
        gameObject.SetActive(true);
        lastPos = Level.Instance.terrain.maxFloorPhysic - initOffset + offset;
        transform.localPosition = new Vector3(transform.localPosition.x, lastPos, transform.localPosition.z);
        valAnimator.addAnimation(transform, new LocalPostion(transform.localPosition + initOffset * Vector3.up), speed * TimeScaler.Instance.enviromentTimeScale, null, 0f, new CustomAnimationCurve(curve));
        onShow.Invoke();
    }
    void Disable()
    {
        gameObject.SetActive(false);
    }
}

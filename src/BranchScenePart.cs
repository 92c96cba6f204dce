using AdvancedInspector;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A scene part that drives a shader property on its materials to follow the level terrain's top
/// physic floor. show places the object at the terrain top plus offsetOfStart and animates the
/// property from there to the terrain top plus offset. Each TerrainFloorCompleted event animates it
/// again, from the last value to the new height. hide animates the property back toward the
/// object's own y and deactivates the object when that finishes.
/// </summary>
public class BranchScenePart : ScenePart {

    public string valAnimatorId;
    ValueAnimator.ValAnimator valAnimator;

    public UnityEvent onShow = new UnityEvent();
    public UnityEvent onHide = new UnityEvent();
    public UnityEvent onMove = new UnityEvent();

    public float offsetOfStart;
    public float offset;

    public Material[] materialsToControl;

    public string propertyName = "_YStart";

    public float growSpeed;

    bool inited;
    bool visible = false;
    float actualMax;

    float lastPos;

    public void Start()
    {
        Init();
    }

    void Init() {
        // The guard keeps the floor-completed handler from being subscribed twice.
        if (inited) return;

        
        LevelOperations.Instance.subscribe<TerrainFloorCompleted>(UpdatePosition);

        valAnimator = ValueAnimator.ValAnimator.GetById(valAnimatorId);

        inited = true;
        show();
    }

    void UpdatePosition() {
        UpdatePosition(true);
    }

    void UpdatePosition(bool invokeOnMove) {
        if (visible) {
            actualMax = Level.Instance.terrain.maxFloorPhysic + offset;
            
            // If the height has not changed, no animation runs and onMove is not raised.
            if (Mathf.Approximately(lastPos, actualMax)) {
                return;
            }

            // lastPos is copied because it is overwritten below before the animation runs. The
            // lambda reads the actualMax field on every frame, so a later update also moves the
            // end point of a running animation.
            float fromBlend = lastPos;

            valAnimator.addAnimation(transform, (animData) =>
            {
                for (int i = 0; i < materialsToControl.Length; i++)
                {
                    var value = Mathf.Lerp(fromBlend, actualMax, animData.progress);
                    materialsToControl[i].SetFloat(propertyName, value);
                }
            }, growSpeed,null, 0, null, ValueAnimator.TimeType.GameTime);
            
            // Only floor events raise onMove; show passes false.
            if (invokeOnMove) onMove.Invoke();

            lastPos = actualMax;
        }


    }

    [Inspect]
    public override void show() {
        if (visible) return;
        Init();

        gameObject.SetActive(true);

        visible = true;
        transform.position = new Vector3(transform.position.x, Level.Instance.terrain.maxFloorPhysic + offsetOfStart, transform.position.z);
        // Starting lastPos at the placed height makes the first animation grow from offsetOfStart
        // up to offset.
        lastPos = transform.position.y;
        UpdatePosition(false);

        onShow.Invoke();
    }

    [Inspect]
    public override void hide() {
        if (!visible) return;
        

        // Clearing visible first means later floor events skip UpdatePosition while the part
        // hides.
        visible = false;
        valAnimator.addAnimation(transform, (data) =>
        {
            for (int i = 0; i < materialsToControl.Length; i++)
            {
                var value = Mathf.Lerp(actualMax, transform.position.y, data.progress);
                materialsToControl[i].SetFloat(propertyName, value);
            }
        }, growSpeed, () =>
        {
            gameObject.SetActive(false);
        }, 1, null, ValueAnimator.TimeType.GameTime);

        onHide.Invoke();
    }
}

/*
 * Snaps a horizontal ScrollRect to evenly spaced pages along its normalized position. A drag stops
 * any easing and records where and when it began. On release the nearest page becomes the target,
 * or the next page in the drag direction for a quick, long enough flick. up, down and setScreen
 * also set a target, and Update then eases toward it. Once the position settles near the target,
 * onScreenChanged fires once with the page index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AdvancedInspector;
using Levels;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnapHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public int NumberOfScreens = 3;

    [Tooltip("How fast does it tween to next page when Flick gesture is detected")]
    public float ThrowSpeed = 5;

    [Tooltip("Percent scroll needs to be moved to detect Flick gesture")]
    public float FlickPercentThreshold = 0.05f;

    [Tooltip("Maximum time length from drag begin to drag end to clasify as a Flick gesture")]
    public float FlickTimeThreshold = 0.2f;

    public float eventCallDistanceLimit = 0.01f;

    public UnityEventInt onScreenChanged = new UnityEventInt();

    private float screenStep;

    private float desiredScreenPos;
    private float dragStartPos;

    private float flickStartTimeStamp;

    [Inspect] private bool canAnimate;
    [Inspect] private bool moving;

    private ScrollRect scrollRect;

    private int lastInvokedScreen;
    private bool eventCaled;

    public float desiredPos => desiredScreenPos;
    public bool Animated => canAnimate || moving;

    void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
        // Pages sit at multiples of this step: with 3 screens the step is 1/(3-1) = 0.5, giving
        // pages at 0, 0.5 and 1.
        screenStep = 1f / (NumberOfScreens - 1f);
    }

    public ScrollRect ScrollRect
    {
        get
        {
            // Fetched lazily so callers can use the property before Start has run.
            if (scrollRect == null) {
                scrollRect = GetComponent<ScrollRect>();
            }
            return scrollRect;
        }
    }

    public void Cancel()
    {
        canAnimate = false;
        moving = false;
        eventCaled = false;
    }

    void Update()
    {
        if (canAnimate)
        {
            // Each frame closes a fraction of the remaining gap; at 60 fps with ThrowSpeed 5 that
            // is about 8%, so motion slows near the target.
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, desiredScreenPos, Time.deltaTime * ThrowSpeed);

            float dist = Mathf.Abs(desiredScreenPos - scrollRect.horizontalNormalizedPosition);
            if (dist < eventCallDistanceLimit) {
                // The flag limits the event to one call per arrival; it is cleared once the
                // position moves back beyond the limit.
                if (!eventCaled) {
                    // Target 0.5 with step 0.5 gives screen 1.
                    int newScreen = Mathf.RoundToInt(desiredScreenPos / screenStep);
                    lastInvokedScreen = newScreen;
                    eventCaled = true;
                    onScreenChanged.Invoke(newScreen);
                }
                // Easing stops at this fixed distance, whatever eventCallDistanceLimit is set to.
                if (dist < 0.005f) {
                    canAnimate = false;
                }
            } else {
                eventCaled = false;
            }
        }
    }

    // Inspectors are HORRIBLE! They don't invoke on stupid object state change! 
    // I don't want to create a Editor only to invoke buttons...

    [Inspect]
    public void up()
    {
        // Rounds to the nearest page before stepping: position 0.4 with step 0.5 rounds to 0.5,
        // plus 0.5 gives 1.0.
        desiredScreenPos = Mathf.Clamp01(Mathf.Round(scrollRect.horizontalNormalizedPosition / screenStep) * screenStep + screenStep);
        canAnimate = true;
        eventCaled = false;
    }

    [Inspect]
    public void down()
    {
        desiredScreenPos = Mathf.Clamp01(Mathf.Round(scrollRect.horizontalNormalizedPosition / screenStep) * screenStep - screenStep);
        canAnimate = true;
        eventCaled = false;
    }

    public void setScreen(int screen)
    {
        desiredScreenPos = screen * screenStep;
        canAnimate = true;
        eventCaled = false;
    }

    public void setScreenImmediately(int screen)
    {
        desiredScreenPos = screen * screenStep;
        // Jumps at once and does not switch easing on itself.
        scrollRect.horizontalNormalizedPosition = desiredScreenPos;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        canAnimate = false;
        // Keeps Animated true while the finger drags.
        moving = true;
        dragStartPos = scrollRect.horizontalNormalizedPosition;
        flickStartTimeStamp = Time.time;
        eventCaled = false;
    }

    public void OnEndDrag(PointerEventData data)
    {
        moving = false;
        desiredScreenPos = Mathf.Clamp01(Mathf.Round(scrollRect.horizontalNormalizedPosition / screenStep) * screenStep);
        // Dragging from 0.5 to 0.58 in 0.1 s moves 0.08, above 0.05, so the target goes from 0.5
        // to 1.0.
        if (Time.time - flickStartTimeStamp < FlickTimeThreshold && Mathf.Abs(scrollRect.horizontalNormalizedPosition - dragStartPos) > FlickPercentThreshold) {
            desiredScreenPos = Mathf.Clamp01(desiredScreenPos + screenStep * Mathf.Sign(scrollRect.horizontalNormalizedPosition - dragStartPos));
        }
        canAnimate = true;
    }
}

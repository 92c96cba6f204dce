/*
 * Coordinates every LogoAnimation under this object with a sliding text and a background graphic.
 * Start lays everything out shown or hidden according to initState and, for a fade state, starts
 * the matching fade. fadeIn uses Invoke to start the text slide and the background colour tween
 * after their own delays, while the pieces come in on their staggered delays. fadeOut cancels
 * pending invokes, slides the text back out, fades the background alpha to 0, and sends the pieces
 * up. Tweens run through ValAnimator in game time.
 */
using UnityEngine;
using ValueAnimator;
using UnityEngine.UI;
using AdvancedInspector;

public class LogoAnimationManager : MonoBehaviour {
    public enum State {
        hidden,
        showed,
        fadeIn,
        fadeOut
    };

    private LogoAnimation[] la;
    public State initState = State.hidden;
    /// <summary>
    /// Added to runText's position to get its hidden position.
    /// </summary>
    public Vector3 animOffset = new Vector3(-100, 0, 0);
    public ValAnimator animator;
    public RectTransform runText;
    /// <summary>
    /// Captured in Start, so the shown position is wherever runText was placed at that moment.
    /// </summary>
    private Vector3 defPosition;
    public Graphic tetBackground;
    public Color tetColor = Color.white;
    public float runAnimTime;
    public float runAnimDelay;
    public float tetColorTime;
    public float tetColorDelay;

    // Use this for initialization
	void Start () {
        la = GetComponentsInChildren<LogoAnimation>();
        defPosition = runText.localPosition;
        // Both hidden and fadeIn start from the hidden layout, with the background at the same
        // colour but alpha 0.
        if (initState == State.hidden || initState == State.fadeIn) {
            tetBackground.color = new Color(tetColor.r, tetColor.g, tetColor.b, 0);
            runText.localPosition = defPosition + animOffset;
            foreach (LogoAnimation a in la) {
                a.hideImmediately();
            }
            if (initState == State.fadeIn) {
                fadeIn();
            }
        } else {
            tetBackground.color = tetColor;
            foreach (LogoAnimation a in la) {
                a.showImmediately();
            }
            if (initState == State.fadeOut) {
                fadeOut();
            }
        }
    }

    [Inspect]
    public void fadeIn() {
        // Both fades do nothing while this component is disabled.
        if (!enabled) return;
        // Invoke calls these methods by name, so the strings must match the private method names.
        Invoke("startRunAnimationShow", runAnimDelay);
        Invoke("startFadeWhite", tetColorDelay);
        foreach(LogoAnimation a in la) {
            a.fadeIn();
        }
    }

    private void startFadeWhite() {
        animator.addAnimation(tetBackground.transform, new GraphicColor(tetColor), tetColorTime, null, 0, AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.GameTime);
    }

    private void startRunAnimationShow() {
        animator.addAnimation(runText, new LocalPostion(defPosition, false), runAnimTime, null, 0, AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.GameTime);
    }

    private void startRunAnimationHide() {
        animator.addAnimation(runText, new LocalPostion(defPosition + animOffset, false), runAnimTime, null, 0, AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.GameTime);
        // The background fades out in 30% of runAnimTime, ahead of the text slide.
        animator.addAnimation(tetBackground.transform, new GraphicColor(new Color(tetColor.r, tetColor.g, tetColor.b, 0)), runAnimTime * 0.3f, null, 0, AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.GameTime);
    }

    [Inspect]
    public void fadeOut() {
        if (!enabled) return;
        // Reactivates the object, since Unity does not run Update on inactive objects and the
        // pieces' movement would not play.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        // Stops a pending show slide or colour fade from a recent fadeIn, which could otherwise
        // start after the hide has begun.
        CancelInvoke();
        startRunAnimationHide();
        foreach (LogoAnimation a in la) {
            a.fadeOut();
        }
    }
}

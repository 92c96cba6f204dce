/*
 * Averages or takes a target position and drives the Animator's MatchTarget so that an avatar body
 * part reaches it by a given time, keeping the controller's flow mode on for the same span.
 * Construction stamps the creation time and matches at once unless the animator is in a transition
 * or initLater is set; otherwise match() has to be called later, and in seconds mode it shortens
 * the remaining duration by the delay. After matching, it touches the first handler of the strict
 * falling column at the target's step if that handler reports it is passed.
 */
using System;
using ValueAnimator;
using UnityEngine;
using PridaVia;

[Serializable]
public class Alignator
{
    public Vector3 ikPosition;
    float duration;
    public AvatarTarget target;
    Animator animator;
    float timeCreated;
    public bool invoked;
    bool normalisedTime;
    public bool checkCollision;
	private Vector3 positionWeightMask = Vector3.one;
    /// <summary>
    /// Averages all given positions, e.g. (0,0,0) and (2,4,0) give (1,2,0); this overload keeps a
    /// full position mask and leaves checkCollision false.
    /// </summary>
    public Alignator(Vector3[] ikPositions, AvatarTarget target, float duration, MotionControl control, bool normalisedTime = false, bool initLater = false)
    {
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < ikPositions.Length; i++)
            pos += ikPositions[i];
        pos /= ikPositions.Length;
        this.normalisedTime = normalisedTime;
        init(pos, target, duration, control, initLater);
    }
    public Alignator(Vector3 ikPosition, AvatarTarget target, float duration, MotionControl control, Vector3 positionWeightMask, bool normalisedTime = false, bool initLater = false, bool checkCollision = false)
    {
        this.normalisedTime = normalisedTime;
        this.checkCollision = checkCollision;
		this.positionWeightMask = positionWeightMask;
        init(ikPosition, target, duration, control, initLater);
    }
    private void init(Vector3 ikPosition, AvatarTarget target, float duration, MotionControl control, bool initLater)
    {
        this.ikPosition = ikPosition;
        this.target = target;
        this.duration = duration;
        // The creation stamp lets match() measure how long matching was deferred.
        timeCreated = Time.timeSinceLevelLoad;
        animator = control.animator;
        this.invoked = false;
        if (!animator.IsInTransition(0) && !initLater)
            match();
    }
    public void match()
    {
        if (animator == null)
            return;
        if (animator.IsInTransition(0))
            return;
        // A running match is interrupted without snapping to its target, and this call returns
        // with invoked still false, so the match has to be requested again.
        if (animator.isMatchingTarget)
        {
            animator.InterruptMatchTarget(false);
            return;
        }
        invoked = true;
        float timeDelay = Time.timeSinceLevelLoad - timeCreated;
        // In seconds mode the deferral is taken off the remaining time, floored at zero: 0.5 s
        // with a 0.2 s delay leaves 0.3 s.
        if (!normalisedTime)
            duration = Math.Max(0, duration - timeDelay);
        if (timeDelay != 0)
            CLogger.Log<MotionControl>("Pritahovani pozdrzeno o " + timeDelay + " kvuli transition.");
        // End time in normalised state time: seconds mode adds duration / (clip length * speed) to
        // the current loop fraction, e.g. 0.4 + 0.3 / 1.5 / 1 = 0.6; normalised mode uses the
        // duration directly.
        float normalizedTime = normalisedTime ? duration : (animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1) + duration / animator.GetCurrentAnimatorStateInfo(0).length / animator.speed;
        // Converts a normalised duration to seconds for the flow animation: 0.5 of a 2 s clip at
        // speed 1 lasts 1 s.
        duration = normalisedTime ? (animator.GetCurrentAnimatorStateInfo(0).length * duration) / animator.speed : duration;
        var controller = animator.GetComponent<MotionControl>().controller;
        // While flow mode is on, the toleration follows flowMatchingCurve over the animation's
        // progress, and the completion callback switches flow mode off.
        controller.flowMode = true;
        ValAnimator.GetDefault().addAnimation(controller.transform, (ValueAnimator.Data data) => { controller.flowModeToleration = controller.flowMatchingCurve.Evaluate(data.progress); }, duration, () => { controller.flowMode = false; });
        // Rotation weight is 0, so only position is matched and Quaternion.identity has no effect;
        // matching starts at the current loop fraction.
        animator.MatchTarget(ikPosition, Quaternion.identity, target, new MatchTargetWeightMask(positionWeightMask, 0), animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1, normalizedTime);
        int step = CollisionResolver.getStep(ikPosition);
        PartHandler handler = Level.Instance.terrain.activeColumns.strictActiveFallings[step].Peek();
        if (handler != null)
        {
            if (handler.isPassed())
            {
                handler.touch();
            }
        }
    }
}

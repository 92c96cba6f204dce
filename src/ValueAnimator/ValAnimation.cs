/*
 * Holds one named animation: target, duration, easing, an optional initial value, the animated
 * value and a callback. Invoke first snaps the initial value onto the target, if one is set, then
 * queues the main value on the given ValAnimator. Without an animator it logs an error listing the
 * registered animator ids.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using AdvancedInspector;

namespace ValueAnimator{
    [Serializable]

    public class ValAnimation {
        public string name;
        public Transform target;

        public float duration;
        public UnityEvent callback;

        /// <summary>
        /// Point, as a fraction of the duration, passed to the animator for the callback; shown
        /// only when the callback has persistent listeners.
        /// </summary>
        [Inspect("inspectCallbackTime")]
        public float normalisedCallbackTime;

        public AnimationValue initValue;

        public AnimatorCurveList curve;

        [SerializeField, Inspect("inspectCustom")]
        public AnimationCurve customCurve;

        public AnimationValue value = new AnimationValue();

        public TimeType timeType = TimeType.RealTime;

        bool inspectCustom() {
            return curve == AnimatorCurveList.Custom;
        }

        bool inspectCallbackTime() {
            return callback != null && callback.GetPersistentEventCount() > 0;
        }

        public override string ToString() {
            return name + " > " + (target == null ? "SELECT TARGET" : target.name);
        }

        public void Invoke(ValAnimator animator, Transform overrideTarget = null, float time = -1) {
            if (animator != null) {
                Action action = () => { callback.Invoke(); };
                // A non-null override target replaces the configured target.
                Transform target = overrideTarget == null ? this.target : overrideTarget;

                if(initValue.getValue() != null) {
                    // A duration of zero and a linear curve make this a one-off snap; the animator
                    // is not involved. start finds the component the value drives.
                    Data d = new Data(target, initValue.getValue(), 0,null,0f, AnimatorCurve.Linear,TimeType.RealTime);
                    d.progress = 1;
                    d.data.start(d);
                    d.data.proccess(d);
                }

                // Outside play mode the duration is 0, so the animator finishes on the next frame.
                // A negative time falls back to normalisedCallbackTime. Custom wraps customCurve,
                // and other curves come from getCurve.
                animator.addAnimation(
                    target,
                    value.getValue(),
                    Application.isPlaying ? duration : 0,
                    action,
                    time < 0f
                        ? normalisedCallbackTime
                        : time,
                    curve == AnimatorCurveList.Custom
                        ? (IAnimatorCurve) new CustomAnimationCurve(customCurve)
                            : AnimatorCurve.getCurve (curve),
                    timeType
                );
            }else {
                // The message lists the ids from ValAnimator.getInstances.
                PridaVia.CLogger.LogErrorFormat<ValAnimator>(
                        "ValAnimation {0} doesn't have animator assigned. Please assign one of these {1}",
                            name, ValAnimator.getInstances()
                    );
            }
        }
    }

}

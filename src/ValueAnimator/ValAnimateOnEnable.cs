/*
 * On each enable, runs onEnableActions and then starts one named animation from a ValAnimationSet,
 * either at once or after a delay. The delay runs in real time through Invoker or in scaled time
 * through MonoBehaviour.Invoke.
 */
using UnityEngine;
using UnityEngine.Events;
using ValueAnimator;
using PridaVia;


namespace ValueAnimator{
    public class ValAnimateOnEnable : MonoBehaviour {
        public ValAnimationSet animator;
        public string animation;
        public bool overrideTransform;

        public UnityEvent onEnableActions = new UnityEvent();
        public UnityEvent beforeStartActions = new UnityEvent();

        public bool useUnscaledDeltaTime;
        public float delay;

        public void OnEnable() {
            onEnableActions.Invoke();
            // Tiny delays are treated as none.
            if(Mathf.Approximately (delay, 0)) {
                StartAnimation();
            }else {
                // Clears this behaviour's pending Invoke calls left by an earlier enable.
                CancelInvoke();
                if (useUnscaledDeltaTime) {
                    Invoker.InvokeDelayed(new Invokable(StartAnimation), delay, global::TimeType.RealTime);
                } else {
                    Invoke("StartAnimation", delay);
                }
            }
        }

        private void StartAnimation() {
            beforeStartActions.Invoke();
            // Plays the animation on this object instead of the animation's own target.
            if (overrideTransform) {
                animator.Invoke(animation, transform);
            }else {
                animator.Invoke(animation);
            }
        }

    }

}

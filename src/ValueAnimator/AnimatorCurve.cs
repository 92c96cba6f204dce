/*
 * Easing curves map normalised time, expected from 0 to 1, to progress. AnimatorCurve holds one
 * shared, stateless instance of each built-in curve, and getCurve selects one from the enum.
 */
using UnityEngine;

namespace ValueAnimator{
    public class Linear : IAnimatorCurve{
        public float process(float time){
            return time;
        }
    }
    public class EaseIn : IAnimatorCurve{
        public float process(float time){
            // Starts slowly: at 0.5 it gives 1 − cos(π/4) ≈ 0.293.
            return 1-Mathf.Cos (time*Mathf.PI*.5f);
        }
    }
    public class EaseOut : IAnimatorCurve{
        public float process(float time){
            // Ends slowly: at 0.5 it gives sin(π/4) ≈ 0.707.
            return Mathf.Sin (time*Mathf.PI*.5f);
        }
    }
    public class EaseInOut : IAnimatorCurve{
        public float process(float time){
            // Smoothstep 3t² − 2t³: 0.5 maps to 0.5, with zero slope at both ends.
            return time*time*(3f-2f*time);
        }
    }
    public class SmoothestEaseInOut : IAnimatorCurve{
        public float process(float time){
            // 6t⁵ − 15t⁴ + 10t³; also has zero acceleration at both ends. At 0.25: 0.015625 ×
            // 6.625 ≈ 0.104.
            return time*time*time*(time*(6.0f*time-15.0f)+10.0f);
        }
    }
    public class CustomAnimationCurve : IAnimatorCurve {
        AnimationCurve curve;
        public CustomAnimationCurve(AnimationCurve curve) {
            this.curve = curve;
        }

        /// <summary>
        /// The time passes straight to AnimationCurve.Evaluate, so the curve's own keys set the
        /// range.
        /// </summary>
        public float process(float time) {
            return curve.Evaluate(time);
        }
    }



    public class AnimatorCurve {

        /// <summary>
        /// Every value not matched below, Custom included, gets SmoothestEaseInOut; ValAnimation
        /// wraps Custom curves before it calls here.
        /// </summary>
        public static IAnimatorCurve getCurve(AnimatorCurveList curve) {
            if(curve == AnimatorCurveList.EaseIn) {
                return AnimatorCurve.EaseIn;
            }

            if (curve == AnimatorCurveList.EaseInOut) {
                return AnimatorCurve.EaseInOut;
            }
            if (curve == AnimatorCurveList.EaseOut) {
                return AnimatorCurve.EaseOut;
            }
            if (curve == AnimatorCurveList.Linear) {
                return AnimatorCurve.Linear;
            }
            return AnimatorCurve.SmoothestEaseInOut;
        }

        public static IAnimatorCurve Linear = new Linear();
        public static IAnimatorCurve EaseIn = new EaseIn();
        public static IAnimatorCurve EaseOut = new EaseOut();
        public static IAnimatorCurve EaseInOut = new EaseInOut();
        public static IAnimatorCurve SmoothestEaseInOut = new SmoothestEaseInOut();
    }
}

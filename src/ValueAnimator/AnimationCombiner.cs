/*
 * Starts each named animation of the given set in array order; names not found in the set do
 * nothing.
 */
using System.Collections.Generic;

namespace ValueAnimator{
    public class AnimationCombiner {

        public string[] animations;

        List<ValAnimation> toInvoke = new List<ValAnimation>();

        public void Invoke(ValAnimationSet set) {
            toInvoke.Clear();
            for(int i = 0; i < animations.Length; i++) {
                set.Invoke(animations[i]);
            }
        }

    }
}

/*
 * Groups named animations that share one ValAnimator. Invoke runs every entry with the given name,
 * so duplicates all play and unknown names do nothing. The debug fields let the inspector trigger
 * one by hand.
 */
using UnityEngine;
using AdvancedInspector;
using System;

namespace ValueAnimator{

    public class ValAnimationSet : MonoBehaviour {
        public ValAnimator animator;
        public ValAnimation[] animations;

        [Group("Debug")]
        public string debugInvokeName;

        [Group("Debug")]
        public Transform debugTransformOverride;

        public void Invoke(string animationName) {
            Invoke(animationName, null);
        }

        public void Invoke(string animationName, Transform overrideTarget, float time = -1) {
            for(int i = 0; i < animations.Length; i++) {
                if (animations[i].name.Equals(animationName)) {
                    animations[i].Invoke(animator, overrideTarget, time);
                }
            }
        }

        /// <summary>
        /// Inspector action applied to every animation in the set.
        /// </summary>
        [Inspect]
        public void resetInitInAllAnimations() {
            foreach(var a in animations) {
                a.initValue.attribute = Attribute.None;
            }
        }

        [Inspect]
        [Group("Debug")]
        public void debugInvoke() {
            Invoke(debugInvokeName, debugTransformOverride);
        }
    }
}

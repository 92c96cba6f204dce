/*
 * Fades the alpha of the CanvasGroup on context.tr from the value start records toward target. For
 * example, progress 0.25 from 1 to 0 gives an alpha of 0.75.
 */
using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// Fades a CanvasGroup's alpha to the target.
    /// </summary>
    public class GroupOpacity : Value {
        public float target;
        float original;
        CanvasGroup group;

        public GroupOpacity(float target){
            this.target = target;
        }

        public override void proccess(Data context){
            if (group == null) {
                group = context.tr.GetComponent<CanvasGroup>();
            }
            if (group != null) {
                group.alpha = Mathf.Lerp(original, target, context.progress);
            }
        }

        public override void start(Data context){
            group = context.tr.GetComponent<CanvasGroup>();
            // With no CanvasGroup the original is target, so a group found later by proccess jumps
            // straight to it.
            original = group != null ? group.alpha : target;
        }
    }
}

/*
 * Resizes the sizeDelta of context.tr when it is a RectTransform, lerping from the size start
 * records toward target by context.progress, clamped to 0..1.
 */
using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// Resizes a RectTransform's sizeDelta to the target.
    /// </summary>
    public class Size : Value {
        public Vector2 target;
        Vector2 original;
        RectTransform rect;

        public Size(Vector2 target){
            this.target = target;
        }

        public override void proccess(Data context){
            if (rect == null) {
                rect = context.tr as RectTransform;
            }
            if (rect != null) {
                rect.sizeDelta = Vector2.Lerp(original, target, context.progress);
            }
        }

        public override void start(Data context){
            rect = context.tr as RectTransform;
            // For a plain Transform, rect stays null, so proccess changes nothing.
            original = rect != null ? rect.sizeDelta : target;
        }
    }
}

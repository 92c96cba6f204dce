/*
 * Animates a RectTransform's anchorMin and anchorMax: start records the current anchors, then each
 * proccess call lerps from them toward min and max by context.progress, clamped to 0..1. If
 * proccess runs before start, the lerp starts from (0,0).
 */
using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// Moves a RectTransform's anchorMin and anchorMax to the targets.
    /// </summary>
    public class Anchors : Value {
        public Vector2 min;
        public Vector2 max;
        Vector2 originalMin;
        Vector2 originalMax;
        RectTransform rect;

        public Anchors(Vector2 min, Vector2 max){
            this.min = min;
            this.max = max;
        }

        public override void proccess(Data context){
            if (rect == null) {
                rect = context.tr as RectTransform;
            }
            if (rect != null) {
                rect.anchorMin = Vector2.Lerp(originalMin, min, context.progress);
                rect.anchorMax = Vector2.Lerp(originalMax, max, context.progress);
            }
        }

        public override void start(Data context){
            rect = context.tr as RectTransform;
            // When context.tr is not a RectTransform, the originals become the targets. rect then
            // stays null, so proccess changes nothing.
            originalMin = rect != null ? rect.anchorMin : min;
            originalMax = rect != null ? rect.anchorMax : max;
        }
    }
}

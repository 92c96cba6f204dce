/*
 * Scales context.tr's localScale from the value start records toward target. With progress 0.5,
 * scale (1,1,1) and target (2,2,2), the result is (1.5,1.5,1.5).
 */
using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// Scales the local scale to the target.
    /// </summary>
    public class Scale : Value {
        public Vector3 target;
        Vector3 original;

        public Scale(Vector3 target){
            this.target = target;
        }

        public override void proccess(Data context){
            context.tr.localScale = Vector3.Lerp(original, target, context.progress);
        }

        public override void start(Data context){
            original = context.tr.localScale;
        }
    }
}

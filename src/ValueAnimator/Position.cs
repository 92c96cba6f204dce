/*
 * Moves context.tr in world space from the position start records toward target, by
 * context.progress clamped to 0..1. If proccess runs before start, the lerp starts from the zero
 * vector.
 */
using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// Moves the world position to the target.
    /// </summary>
    public class Position : Value {
        public Vector3 target;
        Vector3 original;

        public Position(Vector3 target){
            this.target = target;
        }

        public override void proccess(Data context){
            context.tr.position = Vector3.Lerp(original, target, context.progress);
        }

        public override void start(Data context){
            original = context.tr.position;
        }
    }
}

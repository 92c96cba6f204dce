using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// Moves the local position to the target; a relative target is added to the start position.
    /// </summary>
    public class LocalPostion : Value {
        public Vector3 target;
        public bool relative;
        Vector3 original;

        public LocalPostion(Vector3 target, bool relative = false){
            this.target = target;
            this.relative = relative;
        }

        public override void proccess(Data context){
            context.tr.localPosition = Vector3.Lerp(original, relative ? original + target : target, context.progress);
        }

        public override void start(Data context){
            original = context.tr.localPosition;
        }
    }
}

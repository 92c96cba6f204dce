using System;

namespace ValueAnimator{
    /// <summary>
    /// Hands each step to a delegate, which reads the progress itself.
    /// </summary>
    public class UniversalAnimation : Value {
        Action<Data> function;

        public UniversalAnimation(Action<Data> function){
            this.function = function;
        }

        public override void proccess(Data context){
            function(context);
        }
    }
}

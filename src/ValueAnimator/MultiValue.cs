/*
 * Bundles several Values into one animation entry: start, proccess and end pass to each child in
 * array order.
 */
namespace ValueAnimator{
    public class MultiValue : Value {
        public Value[] values;

        public MultiValue(params Value[] values){
            this.values = values;
        }

        /// <summary>
        /// Children run in the same step with the same Data, so they share progress and curve.
        /// </summary>
        public override void proccess (Data context){
            for (int i = 0; i < values.Length; i++) {
                values[i].proccess (context);
            }
        }
        public override void start(Data context){
            for (int i = 0; i < values.Length; i++) {
                values[i].start(context);
            }
        }
        public override void end(Data context){
            for (int i = 0; i < values.Length; i++) {
                values[i].end (context);
            }
        }
    }
}

/*
 * Tweens the color of the Graphic on context.tr: start stores its current colour, and proccess
 * lerps from it toward target by context.progress, clamped to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValueAnimator{
    /// <summary>
    /// Blends the colour of a Graphic to the target.
    /// </summary>
    public class GraphicColor : Value {
        public Color target;
        Color original;
        Graphic graphic;

        public GraphicColor(Color target){
            this.target = target;
        }

        public override void proccess(Data context){
            if (graphic == null) {
                graphic = context.tr.GetComponent<Graphic>();
            }
            if (graphic != null) {
                graphic.color = Color.Lerp(original, target, context.progress);
            }
        }

        public override void start(Data context){
            graphic = context.tr.GetComponent<Graphic>();
            // Without a Graphic the original is set to target, so a Graphic that proccess finds
            // later is set straight to target.
            original = graphic != null ? graphic.color : target;
        }
    }
}

/*
 * Tweens the color of an SVGImage on context.tr from the colour start records toward target, by
 * context.progress clamped to 0..1.
 */
using UnityEngine;
using SVGImporter;

namespace ValueAnimator{
    /// <summary>
    /// Blends the colour of an SVGImage to the target.
    /// </summary>
    public class SvgColor : Value {
        public Color target;
        Color original;
        SVGImage graphic;

        public SvgColor(Color target){
            this.target = target;
        }

        public override void proccess(Data context){
            if (graphic == null) {
                graphic = context.tr.GetComponent<SVGImage>();
            }
            if (graphic != null) {
                graphic.color = Color.Lerp(original, target, context.progress);
            }
        }

        public override void start(Data context){
            graphic = context.tr.GetComponent<SVGImage>();
            // Without an SVGImage the original is target, so one that proccess finds later is
            // given target at once.
            original = graphic != null ? graphic.color : target;
        }
    }
}

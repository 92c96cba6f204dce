/*
 * Tweens the color of a TMP_Text on context.tr from the colour start records toward target, by
 * context.progress clamped to 0..1.
 */
using UnityEngine;
using TMPro;

namespace ValueAnimator{
    /// <summary>
    /// Blends the colour of a TMP_Text to the target.
    /// </summary>
    public class TMPColor : Value {
        public Color target;
        Color original;
        TMP_Text graphic;

        public TMPColor(Color target){
            this.target = target;
        }

        public override void proccess(Data context){
            if (graphic == null) {
                graphic = context.tr.GetComponent<TMP_Text>();
            }
            if (graphic != null) {
                graphic.color = Color.Lerp(original, target, context.progress);
            }
        }

        public override void start(Data context){
            graphic = context.tr.GetComponent<TMP_Text>();
            // Falls back to target when there is no TMP_Text, so a TMP_Text found later by
            // proccess gets target at once.
            original = graphic != null ? graphic.color : target;
        }
    }
}

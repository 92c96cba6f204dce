/*
 * Animates a TextMeshPro font size on the target transform, from its size at start to target.
 */
using UnityEngine;
using TMPro;
namespace ValueAnimator{
    public class TMPFontSize : Value
    {
        public float target;
        public float original;
        TMP_Text text;

        public TMPFontSize(float target){
            this.target = target;
        }

        public override void proccess(Data context){
            if (text != null) {
                // With original 20, target 30 and progress 0.5, the size becomes 25.
                text.fontSize = Mathf.Lerp (original,target,context.progress);
            }
        }

        public override void end(Data context){}

        public override void start(Data context){
            // The target object is activated before its component is read.
            if (!context.tr.gameObject.activeSelf) {
                context.tr.gameObject.SetActive (true);
            }
            text = context.tr.GetComponent<TMP_Text> ();
            // With no TMP_Text, original equals target and proccess changes nothing.
            original = text!=null ? text.fontSize : target;
        }
    }
}

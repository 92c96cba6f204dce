/*
 * Serializable settings that getValue turns into the Value matching attribute, passing only the
 * fields that kind uses. vector goes to the position, scale and size kinds, anchorMin and
 * anchorMax to anchors, number to opacity and font size, and color to the three colour kinds.
 */
using System;
using UnityEngine;

namespace ValueAnimator{
    /// <summary>
    /// Inspector form of a Value: the chosen attribute and the fields its constructor takes.
    /// </summary>
    [Serializable]
    public class AnimationValue {
        public Attribute attribute;
        public Vector3 vector;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public float number;
        public Color color = Color.white;

        public AnimationValue(){}

        public Value getValue(){
            switch (attribute) {
                case Attribute.LocalPostion: return new LocalPostion(vector);
                case Attribute.Position: return new Position(vector);
                case Attribute.Scale: return new Scale(vector);
                // Size takes a Vector2, so vector's z is dropped by Unity's implicit Vector3 to
                // Vector2 conversion.
                case Attribute.Size: return new Size(vector);
                case Attribute.Anchors: return new Anchors(anchorMin, anchorMax);
                case Attribute.GroupOpacity: return new GroupOpacity(number);
                case Attribute.SvgColor: return new SvgColor(color);
                case Attribute.TMPColor: return new TMPColor(color);
                case Attribute.GraphicColor: return new GraphicColor(color);
                case Attribute.TMPFontSize: return new TMPFontSize(number);
            }
            // An attribute with no case above gives null.
            return null;
        }
    }
}

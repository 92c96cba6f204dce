/*
 * Animates local position, rotation or scale from a clock that only grows, in edit mode as well as
 * play. Each AnimatedValue maps the clock per axis through a pre-multiplier and pre-offset, a
 * linear or sine function, a post-multiplier and an offset. Update applies the entries in array
 * order, so a later entry for the same parameter overwrites an earlier one on its enabled axes.
 * Disabled axes keep their current value.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[ExecuteInEditMode]
public class BasicTransformAnimation : MonoBehaviour
{
    [Serializable]
    public class AnimatedValue
    {
        public Parameter parameter;
        public Function function;
        
        public Vector3 preFunctionOffset;
        public Vector3 preFunctionMultiplier;
        public Vector3 postFunctionMultiplier;
        public Vector3 offset;
        
        public bool disableX;
        public bool disableY;
        public bool disableZ;

        /// <summary>
        /// Example per axis: pre-multiplier 2, pre-offset 0, Sinus, post-multiplier 3, offset 1 at
        /// input π/4 gives sin(π/2) = 1, so 3 + 1 = 4.
        /// </summary>
        public Vector3 Apply(float input)
        {
            return Vector3.Scale(postFunctionMultiplier,
                new Vector3(
                    ProcFunc(preFunctionMultiplier.x * input + preFunctionOffset.x),
                    ProcFunc(preFunctionMultiplier.y * input + preFunctionOffset.y),
                    ProcFunc(preFunctionMultiplier.z * input + preFunctionOffset.z))) + offset;
        }

        private float ProcFunc(float input)
        {
            if (function == Function.Linear)
            {
                return input;
            } else if (function == BasicTransformAnimation.Function.Sinus)
            {
                return Mathf.Sin(input);
            }

            // A function other than the two handled yields 0, leaving that axis at just the
            // offset.
            return 0;
        }
    }

    public enum Function
    {
        Linear,
        Sinus
    }

    public enum Parameter
    {
        Position,
        Rotation,
        Scale
    }

    public enum TimeType
    {
        Time,
        UnscaledTime
    }

    public TimeType timeType;
    [SerializeField]
    public AnimatedValue[] values;

    public float progress;

    public void Update()
    {
        // The clock follows scaled or unscaled time, so TimeType.UnscaledTime keeps animating
        // while the game is paused through timeScale.
        progress += (timeType == TimeType.Time) ? Time.deltaTime : Time.unscaledDeltaTime;

        var tr = transform;
        
        for (int i = 0; i < values.Length; i++)
        {
            var apply = values[i].Apply(progress);
            
            if (values[i].parameter == Parameter.Rotation)
            {
                tr.localEulerAngles = new Vector3(
                    values[i].disableX ? tr.localEulerAngles.x : apply.x,
                    values[i].disableY ? tr.localEulerAngles.y : apply.y,
                    values[i].disableZ ? tr.localEulerAngles.z : apply.z);
            } else if (values[i].parameter == Parameter.Position)
            {
                tr.localPosition = new Vector3(
                    values[i].disableX ? tr.localPosition.x : apply.x,
                    values[i].disableY ? tr.localPosition.y : apply.y,
                    values[i].disableZ ? tr.localPosition.z : apply.z);
            } else if (values[i].parameter == Parameter.Scale)
            {
                tr.localScale = new Vector3(
                    values[i].disableX ? tr.localScale.x : apply.x,
                    values[i].disableY ? tr.localScale.y : apply.y,
                    values[i].disableZ ? tr.localScale.z : apply.z);
            }
        }
    }
}

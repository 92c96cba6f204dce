/*
 * Blends a material colour between endColor and activeColor over blendTime of game time using the
 * default ValAnimator. show activates the object and blends toward activeColor. hide blends back
 * toward endColor and hands the animator an Action that deactivates the object.
 */
using System;
using UnityEngine;

public class SceneColorBlend : ScenePart
{

    public Material material;
    public string paramName = "_Color";

    public Color endColor;
    public Color activeColor;

    public float blendTime;


	[AdvancedInspector.Inspect]
    public override void show() {
        gameObject.SetActive(true);

        // The property id is resolved on every call, so a changed paramName takes effect on the
        // next blend.
        int colorId = Shader.PropertyToID(paramName);

        ValueAnimator.ValAnimator.GetDefault()
            .addAnimation(
                    transform, 
                    (ValueAnimator.Data data) => {
                        // Color.Lerp clamps progress into 0..1, so the colour never overshoots
                        // either end.
                        material.SetColor(colorId, Color.Lerp(endColor, activeColor, data.progress)); 
                    }, 
                    blendTime, null, 0, null, ValueAnimator.TimeType.GameTime
                    );
    }


	[AdvancedInspector.Inspect]
    public override void hide() {
        int colorId = Shader.PropertyToID(paramName);

        ValueAnimator.ValAnimator.GetDefault()
            .addAnimation(
                    transform, 
                    (ValueAnimator.Data data) => {
                        material.SetColor(colorId, Color.Lerp(activeColor, endColor, data.progress)); 
                    }, 
                    blendTime, new Action( () => {
                        gameObject.SetActive(false);
                    }), 1, null, ValueAnimator.TimeType.GameTime
                    );
    }
}

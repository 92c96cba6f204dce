/*
 * Loops an AnimationCurve over duration seconds of game time and writes the sampled value to a
 * float property of a material every frame.
 */
using UnityEngine;

public class ShaderCurveParamAnimator : MonoBehaviour
{

    public Material material;
    public string materialParram;

    public float duration;

    public AnimationCurve curve;


    private int hash;
    private float progress;


    public void OnEnable() {
        hash = Shader.PropertyToID(materialParram);
    }

    void Update()
    {
        progress += Time.deltaTime;

        // The modulo wraps progress into one cycle. Progress 3.5 with duration 1 samples the curve
        // at 0.5, and duration must be positive.
        material.SetFloat(hash, curve.Evaluate( (progress % duration)/ duration) );
        
    }
}

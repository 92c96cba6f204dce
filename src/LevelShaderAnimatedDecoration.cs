/*
 * Exposes a material, a float property name and several scaling values in the inspector. Its
 * Start, Update and OnEnable have empty bodies.
 */
using UnityEngine;

public class LevelShaderAnimatedDecoration : MonoBehaviour {

    public Material material;
    public string FloatToAnimate;
    public float maxValue;
    public float offsetFromPlayerOnEnable;
    public float levelProgressScale;
    public float smoothing;
	void Start () {
        
	}

    void Update()
    {
        
    }

    public void OnEnable()
    {
 
    }
}

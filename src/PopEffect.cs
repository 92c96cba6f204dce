/*
 * Animates a material's outline. pop resets the colour and width and enables the component. Update
 * then blends from startColor to endColor and grows the width to size over duration seconds. At
 * the end it sets the width back to 0 and disables itself.
 */
using UnityEngine;
using AdvancedInspector;
public class PopEffect : MonoBehaviour {

    public Material mat;
    public Color startColor;
    public Color endColor;
    
    public float size;
    public float duration;
    float startTime;
    bool animate;

    void Start () {
	
	}
    [Inspect]
    public void pop()
    {
        mat.SetColor("_OutlineColor", startColor);
        mat.SetFloat("_Outline", 0f);
        startTime = Time.time;
        enabled = true;

    }

    // Update is called once per frame
    void Update () {
        // With a duration of 0.5, after 0.25 s the progress is 0.5 and the outline is half of
        // size.
        float progress = (Time.time - startTime) / duration;
        mat.SetColor("_OutlineColor", Color.Lerp(startColor, endColor, progress));
        mat.SetFloat("_Outline", Mathf.Lerp(0f, size, progress));
        if(progress >= 1f)
        {
            mat.SetFloat("_Outline", 0f);
            enabled = false;
        }
    }
}

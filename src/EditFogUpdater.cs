/*
 * In the editor outside play mode, blends _Color1 toward _Color2 by _Amount mapped from -1..1 to
 * 0..1 and publishes it as the global _GlobalFogColor; an _Amount of 0 gives the midpoint.
 */
using AdvancedInspector;
using UnityEngine;

[ExecuteInEditMode]
public class EditFogUpdater : MonoBehaviour {

    public EditFogUpdater()
    {

    }

	// Use this for initialization
	void Start () {
	
	}

    [Inspect]
    void Update()
    {
        if(Application.isEditor && Application.isPlaying == false)
        {
            Renderer ren = GetComponent<Renderer>();
            Color c = Color.Lerp(ren.sharedMaterial.GetColor("_Color1"), ren.sharedMaterial.GetColor("_Color2"), (ren.sharedMaterial.GetFloat("_Amount") + 1) / 2);
            Shader.SetGlobalColor("_GlobalFogColor", c);
        }
    }

}

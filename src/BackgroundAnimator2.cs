/*
 * Blends a background material between two colors and the global fog color between two fog colors.
 * A single bgLerp value drives both and rises by autolerp per second. When bgLerp reaches 1, the
 * targets become the actual colors and bgLerp returns to 0. In play mode the renderer gets its own
 * material instance. Enabling and disabling the component switches that material between the
 * animation and simple shaders.
 */
using AdvancedInspector;
using UnityEngine;

[ExecuteInEditMode]
public class BackgroundAnimator2 : MonoBehaviour {


    [System.Serializable]
    public struct Background
    {
        public Color color;
    }
    
    [System.NonSerialized] 
    public Material renderedMaterial;    
    public MeshRenderer renderer;
    public Shader animationShader;
    public Shader simpleShader;

    public Color fogColor;
    public float blendFogWithbackground;

    public Color actualBg, targetBg, actualFog, targetFog;
    public float bgLerp, autolerp;


    public Transform backroot;
    public Background actualBackground;

    int fogId;

    public void Awake()
    {

        if (!Application.isPlaying) return;
        
        // Reading renderer.material gives this renderer its own copy, so color changes leave the
        // shared material asset alone.
        renderedMaterial = renderer.material;
        renderer.material = renderedMaterial;
  }


	void Start () {
		bgLerp = 1;
		fogId = Shader.PropertyToID("_GlobalFogColor");
        animate();
		
	}

	
	public void OnEnable() {
        if (renderedMaterial != null) renderedMaterial.shader = animationShader;
	}

    public void OnDisable() {
        if (renderedMaterial != null) renderedMaterial.shader = simpleShader;
	}


    void Update()
    {
		// With autolerp zero the component turns itself off, but still animates once in this
		// frame.
		if (Mathf.Approximately(0, autolerp)) {
			enabled = false;
		}
		
        bgLerp += autolerp*Time.deltaTime;

		animate();
    }

	public void animate()
    {
		if (renderedMaterial == null)  return;
		
        renderedMaterial.SetColor("_Color2", actualBg);
		renderedMaterial.SetColor("_Color1", targetBg);
		// _Amount maps bgLerp 0..1 to 1..-1, e.g. 0.25 gives 0.5.
		renderedMaterial.SetFloat("_Amount", -bgLerp*2 + 1);
		lerp();
    }

    public void SetSimpleShader()
    {
		renderedMaterial.shader = simpleShader;
    }

    public void SetAnimationShader() {
        renderedMaterial.shader = animationShader;
    }
    
	void lerp() {
		// Each animate call puts the animation shader back, so SetSimpleShader lasts only until
		// the next animate.
		renderedMaterial.shader = animationShader;

		
		// actualBackground.color holds the blended fog color, which is also published as the
		// global fog color.
		actualBackground.color = Color.Lerp(actualFog, targetFog, bgLerp);
		
		Shader.SetGlobalColor("_GlobalFogColor", actualBackground.color);
		
		if (bgLerp >= 1) {
			actualBg = targetBg;
			actualFog = targetFog;
			bgLerp = 0;
		}
		
	}
}

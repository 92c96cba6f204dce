/*
 * Sets the tiling of a material's _Detail texture from the main camera's pixel size, once at Start
 * or from the inspector preview button.
 */
using UnityEngine;

using AdvancedInspector;

public class TillingCorrector : MonoBehaviour {

	public Material material;
	private int cId;

	public float scale;
	public Vector2 offsetMultiplicator;
	public int textureRes = 256;

	void Start() {
		cId = Shader.PropertyToID ("_Detail");
		set ();
	}

	[Inspect]
	private void preview() {
		cId = Shader.PropertyToID ("_Detail");
		set ();
	}

	void set () {
		// Example: a 1920×1080 camera, textureRes 256 and scale 1 give tiling 7.5 × 4.22.
		// Camera.main must exist.
		material.SetTextureScale (cId, scale * new Vector2((float)Camera.main.pixelWidth / textureRes, (float)Camera.main.pixelHeight / textureRes));
	}
}

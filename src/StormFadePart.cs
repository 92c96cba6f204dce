/*
 * Makes its SVGImage flicker each frame. The width and alpha are drawn at random between the base
 * value and base × (1 − randomness). randomness decays linearly to zero over randomnessDecay
 * seconds, and reset restores the starting value. The base alpha comes from color, which StormFade
 * sets.
 */
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SVGImage))]
[RequireComponent(typeof(RectTransform))]
public class StormFadePart : MonoBehaviour {

	public float width = 250;

	private RectTransform rtr;
	private SVGImage image;

	public float randomnessDecay = 1;
	public Color color;
	
	public float randomness;
	private float originalRandomness;

	private bool initialized;

	void Start () {
		init();
	}

	void init() {
		if(!initialized) { 
			rtr = (RectTransform) transform;
			image = GetComponent<SVGImage>();
			// The base width is read from the rect at init and overrides the inspector value.
			width = rtr.sizeDelta.x;

			originalRandomness = randomness;

			initialized = true;
		}
	}

	void Update(){
		Vector2 size = rtr.sizeDelta;
		// With width 300 and randomness 0.4, the width falls between 180 and 300; at randomness 0
		// it is exactly 300.
		size.x = width * Random.value * randomness + width * (1f - randomness);
		
		Color col = image.color;
		// Only alpha is replaced; the image keeps its own RGB.
		col.a = color.a * Random.value * randomness + color.a * (1f - randomness);
		image.color = col;
		
		rtr.sizeDelta = size;

		// With randomnessDecay 2, randomness goes from 1 to 0 in 2 s of game time.
		randomness -= Time.deltaTime / randomnessDecay;

		randomness = Mathf.Clamp01(randomness);
	}

	public void reset() {
		init();
		randomness = originalRandomness;
	}

}

/*
 * Eases a UI Text number from startValue toward a parsed integer on unscaled time, and stops once
 * the rounded value equals the target.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GuiTextNumberIncreasing : TextEffect<Text>{
	
	public bool updating = false;
	public float speed = 1f;
	public int startValue = 0;
	
	float value;
	int number;

	
	void Start () {
		text = GetComponent<Text>();
		value = startValue;
	}
	
	// Update is called once per frame
	void Update () {
		if (updating) {
            // Each frame covers a fraction of the remaining gap, e.g. 0.016 s at speed 1 covers
            // about 1.6%.
            value = Mathf.Lerp(value, number, Time.unscaledDeltaTime * speed);
            text.text = "" + Mathf.RoundToInt(value);
			if (Mathf.RoundToInt(value) == number)
				updating = false;
		}		
	}
	
	public override void setText(string newText) {
		// int.Parse throws on text that is not an integer.
		number = int.Parse(newText);
		value = startValue;
		updating = true;
	}
	
	public void resetAnimation() {
		value = startValue;
		text.text = "" + value;
		updating = true;
	}
}

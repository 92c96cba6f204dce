using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Plays the Animation when the text changes and writes the translated text in the first Update
/// that finds visualUpdate true, then disables itself. Without an Animation the text is set
/// directly.
/// </summary>
public class TMPAnimationUpdate : TextEffect {
	
	public string textValue = "";
	public bool visualUpdate = false;

	public TMP_Text text;
	public Animation animation;
	
	// Use this for initialization
	void Start () {
        if (text == null)
        {
            text = GetComponent<TMPro.TMP_Text>();
        }

		if (animation == null) {
			animation = GetComponent<Animation>();	
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (visualUpdate) {
			text.SetTranslatedText( textValue);
			visualUpdate = false;
			enabled = false;
		}
	}
	
	public override void setText(string newText) {
		if (newText != textValue) {
			if (animation == null) {
				// This path does not store textValue, so the same text sent again is applied
				// again.
				text.SetTranslatedText( newText);
			} else {
				// Re-enabling lets Update run again to catch the visualUpdate flag.
				enabled = true;
				textValue = newText;
				animation.Play();
			}
		}
	}
}

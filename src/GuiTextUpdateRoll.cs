using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A changed text fires the Animator's animate trigger. The new text is written only in an Update
/// where visualUpdate has been set true.
/// </summary>
public class GuiTextUpdateRoll : TextEffect<Text> {

	
	public string textValue = "";
	public bool visualUpdate = false;
	Animator animator;
	
	// Use this for initialization
	void Start () {
		text = GetComponent<Text>();
		animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		if (visualUpdate) {
			text.text = textValue;
			visualUpdate = false;
		}
	}
	
	public override void setText(string newText) {
		// Repeating the current text neither stores it nor fires the trigger.
		if (newText != textValue) {
			textValue = newText;
			animator.SetTrigger("animate");
		}
	}
}

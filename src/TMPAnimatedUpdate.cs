using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stores the new text and plays the Animation at the given speed. updateVisual writes the stored
/// text, raw when a DisableTranslate component is present and translated otherwise. With animation
/// disabled, the text is applied at once.
/// </summary>
public class TMPAnimatedUpdate : TextEffect<TMP_Text>{
    Animation anim;

    string newText;

    public bool disableAnimation = false;

    public void EnableAnimation(bool enable) {
        disableAnimation = !enable;
    }

    void Start() {
        // base.Start fills text from this object when it is unassigned.
        base.Start();
        anim = GetComponent<Animation>();       
    }


    public void updateVisual()
    {
        if (text.GetComponent<DisableTranslate>()) text.text = newText; else 
            text.SetTranslatedText(newText);
    }

    public override void setText(string newText, float speed)
    {
        this.newText = newText;
        
        if (disableAnimation) {
            updateVisual();
            return;
        }

        // The speed is set on the state named after the Animation's default clip.
        anim[anim.clip.name].speed = speed;
        anim.Play();
    }

	public override void setText(string newText){
        this.setText(newText, 1);
	}
}

using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Base for text effects: subclasses implement setText, and the two-argument form ignores speed
/// unless overridden. The generic variant holds a graphic of type T, taken from the same object
/// when unassigned.
/// </summary>
public abstract class TextEffect : MonoBehaviour{
	public abstract void setText(string text);

	public virtual void setText(string text, float speed) {
		setText(text);
	}
}

public abstract class TextEffect<T> : TextEffect where T : MaskableGraphic
{
    public T text;

    protected void Start()
    {
        if (text == null)
        {
            text = GetComponent<T>();
        }
    }
}

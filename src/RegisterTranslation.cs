/*
 * Registers the attached TMP_Text's current content for translation on Start, and queues the text
 * for removal from LanguageManager's registry when destroyed.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class RegisterTranslation : MonoBehaviour {
  private TMP_Text text;
  public void Start() {
    text = GetComponent<TMP_Text>();
    text.SetTranslatedText(text.text);
  }

  /// <summary>
  /// Re-registers whatever the text shows now.
  /// </summary>
  public void ForceUpdate()
  {
    Start();
  }

  public void OnDestroy()
  {
    if (text != null)
	{
		LanguageManager.textToRemove.Push(text);
	}
  }
}

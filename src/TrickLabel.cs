/*
 * Defines a UnityEvent carrying a string, plus a label whose show and hide switch the shared combo
 * handler's active flag.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public class PreviewStartEvent : UnityEngine.Events.UnityEvent<string>
{

}


public class TrickLabel : MonoBehaviour
{
    public TMP_Text trick;
    public TMP_Text score;

    public void show()
    {
        GuiComboHandler.Instance.active = true;
    }

    public void hide()
    {
        GuiComboHandler.Instance.active = false;
    }
}

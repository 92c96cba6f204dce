/*
 * Collects typed characters into text, with backspace removing the last one and Enter or Return
 * publishing the text to the static COMMAND and clearing it. Start seeds COMMAND with the initial
 * text, and someText, if present, mirrors the buffer every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugTextCommands : MonoBehaviour
{
    public string text;
    public Text someText;

	void Start () {
        if(someText==null)
        {
            someText = GetComponent < Text>();
        }
        COMMAND = text;
    }

    /// <summary>
    /// Static, so every instance writes the same command and any code can read it.
    /// </summary>
    public static string COMMAND = string.Empty;

	// Update is called once per frame
	void Update () {
        foreach (char c in Input.inputString)
        {
            if (c == "\b"[0])
            {
                if (text.Length != 0)
                {
                    text = text.Substring(0, text.Length - 1);
                }
            }
            else
            {
                if (c == "\n"[0] || c == "\r"[0])
                {
                    print("User entered his name: " + text);
                    COMMAND = text;
                    text = string.Empty;
                }
                else
                {
                    text += c;
                }
            }
        }

        if (someText != null)
            someText.text = text;
    }
}

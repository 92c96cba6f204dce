/*
 * On Start, writes prefix, the application version and postfix into the required TMP_Text.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class DebugUIVersion : MonoBehaviour {
    public string prefix;
    public string postfix;
    TMP_Text text;
	// Use this for initialization
	public void Start () {
        text = GetComponent<TMP_Text>();
        text.text = prefix + Application.version + postfix;
    }
}

/*
 * Legacy UI Text translator. init takes the current label as the key and fetches its row of
 * translations, and showLang writes the row's entry for the given code.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextTranslator : MonoBehaviour {

	Text text;

	string originalString;
	Dictionary<string, string> values;

    void Start()
    {
        if (text == null)
        {
            init();
        }
    }
	void init()
	{
		text = GetComponent<Text>();
		originalString = text.text;
		values = LanguageManager.Instance.getValues(originalString);
	}


	public void showLang(string code)
	{
        if (text == null)
        {
            init();
        }
        text.text = values[code];
	}

	public void updateValue(string str)
	{
			// The key is reread from the label's current text.
			originalString = text.text;
			values = LanguageManager.Instance.getValues(originalString);
	}
}

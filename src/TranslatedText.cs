/*
 * UI Text subclass whose text setter treats the assigned value as a key. updateValue stores the
 * key and fetches its translation row, then showLang writes the current langCode's entry to
 * base.text, so the getter returns the translation rather than the key. setTextByTranslator writes
 * without translating. replaceText swaps an existing Text on the same GameObject for a
 * TranslatedText and copies its text and layout settings. A null or empty key, or one with no row,
 * is displayed as it is.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TranslatedText : Text
{
	Dictionary<string, string> values;
	
	public bool test = false;
	
	private string originalString = string.Empty;
	
	private bool initialized = false;
	
	protected override void Start()
	{
		base.Start();
	}
	
    public string testText = string.Empty;
	/// <summary>
	/// Setting test in the inspector runs testText through the translating setter once.
	/// </summary>
	public void Update()
	{
		if(test)
		{
			text = testText;
			test = false;
		}
	}

	
	public override string text
	{
		get { return base.text; }
		set
		{
			updateValue(value);
			
			showLang();
		}
	}

	public new Color color
	{
		get
		{
			return base.color;
		}
		set
		{
			base.color = value;
		}
	}
	
	public void setTextByTranslator(string value)
	{
		base.text = value;
	}

	public static TranslatedText replaceText(Text old)
	{
        string text = old.text;
        Color color = old.color;
        TextAnchor alignment = old.alignment;
        Font font = old.font;
        int fontSize = old.fontSize;
        FontStyle fontStyle = old.fontStyle;
        HorizontalWrapMode horizontalOverflow = old.horizontalOverflow;
        float lineSpacing = old.lineSpacing;
        bool resizeTextForBestFit = old.resizeTextForBestFit;
        int resizeTextMaxSize = old.resizeTextMaxSize;
        int resizeTextMinSize = old.resizeTextMinSize;
        bool supportRichText = old.supportRichText;
        VerticalWrapMode verticalOverflow = old.verticalOverflow;

        GameObject gameObject = old.gameObject;
        // The old Text is removed before adding the new one, since a GameObject holds only one
        // Graphic component.
        UnityEngine.Object.DestroyImmediate(old, true);
        TranslatedText replace = gameObject.AddComponent<TranslatedText>();
        replace.text = text;
        replace.color = color;
        replace.alignment = alignment;
        replace.font = font;
        replace.fontSize = fontSize;
        replace.fontStyle = fontStyle;
        replace.horizontalOverflow = horizontalOverflow;
        replace.lineSpacing = lineSpacing;
        replace.resizeTextForBestFit = resizeTextForBestFit;
        replace.resizeTextMaxSize = resizeTextMaxSize;
        replace.resizeTextMinSize = resizeTextMinSize;
        replace.supportRichText = supportRichText;
        // The text is assigned again after the font and sizing settings are copied.
        replace.text = text;

        replace.verticalOverflow = verticalOverflow;

        return replace;
	}

	void init()
	{
		updateValue(text);
	}

	public void showLang()
	{

        // On the first show, init reads the text getter, which returns base.text, so the
        // serialized text becomes the key.
        if (!initialized ||values == null)
        {
            init();
        }
        if (originalString == null || originalString.Length == 0 || values == null) {base.text = originalString; return;}
        
        base.text = values[LanguageManager.langCode];
	}

	public void updateValue(string str)
	{
        // A null or empty key leaves values as it was and still marks the component initialized.
        originalString = str;
        if (str != null)
        {
            if (str.Length != 0)
                values = LanguageManager.Instance.getValues(originalString);
            
        }
        initialized = true;

    }
}

/*
 * Persistent singleton that holds the translation table and keeps every registered TMP_Text
 * showing its key in the current langCode. init takes a default code from the system language
 * through LanguageManagerSetup. A saved "language" pref overrides that default, the CSV table is
 * loaded, and "en" is used when the table has no such column. SetText registers each text with its
 * own Text record. updateLanguage re-renders all of them, called from SetLangCode, on scene loads
 * and from Update when langCode no longer matches the last rendered code. Destroyed texts are
 * queued in textToRemove and removed in Update, never while the dictionary is being enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AdvancedInspector;
using Beldera;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Beldera.Gameserver;

public class LanguageManager : Singleton<LanguageManager>
{
    [SerializeField]
    public LangCodePair[] languageCodes;
    /// <summary>
    /// Static selected language, read directly by Text records and other classes. actualLangCode
    /// holds the code last rendered.
    /// </summary>
    public static string langCode = "en";
	
	public string csvPath = "languages";
	
	public Translates data;
	
	private bool initialized;

	public new bool disableMark = false;
	public bool autoSaveNewStrings = false;

	/// <summary>
	/// Static so components can queue their text on destroy. The stack is drained once per frame in
	/// Update.
	/// </summary>
	public static readonly Stack<TMP_Text> textToRemove = new Stack<TMP_Text>();

	[Inspect]
    private string actualLangCode = "en";
    readonly Dictionary<TMP_Text, Text> texts = new Dictionary<TMP_Text, Text>();
	[Serializable]
	public class LangCodePair
	{
		public SystemLanguage language;
		public string code;
		
		public override string ToString()
		{
			return code + " - "+language;
		}
	}

    /// <summary>
    /// One registered string: its key, the row of all translations and optional format arguments.
    /// </summary>
    public class Text
    {
        public string displayed;
        public Dictionary<string, string> translations;
		public bool useFormating = false;
		public object[] formatData;
		public string original;
		
		public string actualLangCode = LanguageManager.langCode;

        public Text(string key, bool useFormating, params object[] formatData)
        {
			original = key;
            // getValues either returns the existing row or adds a row that maps every language to
            // the key itself, so an untranslated key is shown unchanged.
            translations = Instance.getValues(key);
			this.useFormating = useFormating;
			this.formatData = formatData;
			if(useFormating)
			{
				// The translation is used as the format string. For example, "Level {0}" with
				// formatData ["3"] displays "Level 3".
				displayed = string.Format(translations[LanguageManager.langCode], formatData);
			}else {
				displayed = translations[LanguageManager.langCode];
			}

        }
		
		public void Update(TMP_Text text)
		{
			// A destroyed text is queued, not removed, because this runs inside updateLanguage's
			// loop over texts.
			if (text.IsDestroyed() || text.gameObject == null)
			{
				textToRemove.Push(text);
				return;
			}
			displayed = useFormating ? string.Format(translations[LanguageManager.langCode], formatData) : translations[LanguageManager.langCode];
			actualLangCode = LanguageManager.langCode;
			text.text = displayed;
		}
    }

	void Awake()
	{
		// A duplicate instance destroys itself before it can initialize or subscribe.
		if (Instance != this)
		{
            DestroyImmediate(gameObject);
			return;
		}
		init();
	}

	void Start()
	{
		SceneManager.sceneLoaded += updateLanguage;
	}

    public static void SetText(TMP_Text obj, string text)
    {
        Instance.OnTextChanged(obj, text);
    }	

    void init()
    {
        // getValues calls init itself while this flag is still false.
        initialized = true;

		DontDestroyOnLoad(gameObject);
		Debug.Log("language " + Application.systemLanguage);
        string defaultCode = "en";
        if (LanguageManagerSetup.Instance != null)
        {
            foreach (var pair in LanguageManagerSetup.Instance.languageCodes)
            {
                if (pair.language == Application.systemLanguage)
                {
                    defaultCode = pair.code;
                    break;
                }
            }
        }
		// The saved preference wins over the default taken from the system language.
		langCode = PlayerPrefs.GetString("language", defaultCode);
		data = Translates.Load(csvPath);
        
		if(!ArrayUtils.Contains(data.languages, langCode))
			langCode = "en";
		updateLanguage();
	}
	
    public static void SetLangCode(string lang)
    {
        // As at init, a code with no column in the loaded table falls back to "en".
        if (!ArrayUtils.Contains(Instance.data.languages, lang))
            lang = "en";
        langCode = lang;
        PlayerPrefs.SetString("language", lang);
        Instance.updateLanguage();
    }

    void Update()
	{
		// langCode is a public static, so a direct assignment is picked up here on the next frame.
		if (!actualLangCode.Equals(langCode))
		{
			updateLanguage();
		}

		while (textToRemove.Count != 0)
		{
			texts.Remove(textToRemove.Pop());
		}
	}
	private void OnTextChanged(TMP_Text text, string newText)
    {
        if (newText == null)
            newText = string.Empty;
        if (text.GetComponent<DisableTranslate>() != null)
        {
            text.text = newText;
            return;
        }
		// The input is "key|arg1,arg2". For example, "Level {0} of {1}|3,10" gives the key "Level
		// {0} of {1}" and the args ["3","10"]. Anything after a second '|' is ignored.
		string[] splitted = newText.Split('|');
		bool useFormating = splitted.Length > 1;
		string[] formatData = useFormating ? splitted[1].Split(',') : null;

		if (!texts.ContainsKey(text))
			{
				Text translate = new Text(splitted[0], useFormating, formatData);
				texts.Add(text, translate);
				translate.Update(text);
			}else
			{
				var transl = texts[text];
				// The incoming text is compared with what is already displayed. Setting a text to
				// its current translation just re-renders it when the language has changed, and
				// any other value builds a new record.
				if(splitted[0].Equals(transl.displayed))
				{
					if(transl.actualLangCode == langCode) return;
					transl.Update(text);
				}else
				{
					transl = new Text(splitted[0], useFormating, formatData);
					texts[text] = transl;
					transl.Update(text);
				}
				}
	}

	/// <summary>
	/// The default parameters let this serve both as the sceneLoaded handler and as a plain call.
	/// </summary>
	public void updateLanguage(Scene scene = default(Scene), LoadSceneMode mode = LoadSceneMode.Single)
	{
		foreach (KeyValuePair<TMP_Text, Text> text in texts)
		{
			text.Value.Update(text.Key);
		}
		actualLangCode = langCode;
	}

	/// <summary>
	/// Keys are lower-cased, trimmed and stripped of line breaks, so " Hello\r\nWorld " becomes
	/// "helloworld".
	/// </summary>
	public static string ParseKey(string key)
	{
		key = key.ToLower().Trim();
		return Regex.Replace(key, @"\r\n?|\n", string.Empty);
	}

	public Dictionary<string, string> getValues(string key)
	{
        if (!initialized)
        {
            init();
        }
		string parsedKey = ParseKey(key);
		if(data == null) {return null;}
        Dictionary<string, string> keys = null;
		if(data.ContainsKey(parsedKey))
        {
            keys = data[parsedKey];
        }else
        {
            // For an unknown key the raw key is stored under every language and added to the
            // table, so later lookups find the row.
            keys = new Dictionary<string, string>();
            foreach (var lang in data.languages)
            {
                keys.Add(lang, key);
            }
            data.Add(parsedKey, keys);
        }

        return keys;
	}

    public string Translated(string key)
    {
        if(data == null) {return key;}
        return getValues(key)[langCode];
    }
}

using Beldera;
using Beldera.Gameserver;
using TMPro;
using UnityEngine;

public class LanguageManagerSelectConnector : MonoBehaviour 
{
    /// <summary>
    /// Connects a language picker to LanguageManager. setLanguage takes either a display name or a
    /// dropdown index and sets the matching code. OnEnable moves the dropdown to the entry whose
    /// code equals the current langCode.
    /// </summary>
    [SerializeField]
    public LangSetup[] languages;
    
	
	[System.Serializable]
	public struct LangSetup 
	{
		public string name;
		public string code;
	}
	
	public TMP_Dropdown dropdown;

	public void setLanguage(string lang)
	{
		foreach (var item in languages)
		{
			if(item.name.Equals(lang))
			{
				LanguageManager.SetLangCode(item.code); return;
			}
		}
        // A name with no match is passed on as a code, and SetLangCode falls back to "en" if the
        // table lacks it.
        LanguageManager.SetLangCode(lang);
    }
    public void OnEnable()
    {
        if (dropdown != null)
        {
            string lang = LanguageManager.langCode;
            for (int i = 0; i < languages.Length; i++)
            {
                if (languages[i].code.Equals(lang))
                {
                    dropdown.value = i;
                    break;
                }
            }
        }
    }
	public void setLanguage(int lang)
	{
		// The dropdown index must follow the order of the languages array.
		LanguageManager.SetLangCode(languages[lang].code);
    }
}

/*
 * Scriptable asset listing system-language-to-code pairs. LanguageManager.init scans them, and the
 * first match sets the default code.
 */
using Beldera;
using UnityEngine;

public class LanguageManagerSetup : SingletonScriptable<LanguageManagerSetup>
{
    [SerializeField]
    public LanguageManager.LangCodePair[] languageCodes;
}

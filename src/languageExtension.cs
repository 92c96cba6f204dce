/*
 * String and TMP_Text helpers. Left returns the first n characters. SetTranslatedText routes a
 * text through LanguageManager unless it is marked DisableTranslate or the value is empty, in
 * which case the value is assigned directly.
 */
using TMPro;
using UnityEngine;



public static class languageExtension
{
    public static string Left(this string s, int n)
    {
        return s.Substring(0, n);
    }

    public static void SetTranslatedText(this TMP_Text s, string text)
    {
        if (s != null)
        {
            // Empty or null values skip registration.
            if (s.GetComponent<DisableTranslate>() || string.IsNullOrEmpty(text))
            {
                s.text = text;
                return;
            }
            LanguageManager.SetText(s, text);
        }
    }
}

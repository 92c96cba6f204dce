/*
 * Dictionary from normalized key to a row of language-code-to-text, loaded from a CSV TextAsset in
 * Resources. The header row's columns after the first give the language codes. In each later row
 * the first cell is the key and the other cells are filed under their header column.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Translates : Dictionary<string, Dictionary<string, string>>
{
    public string[] languages;

    public static Translates Load(string path)
    {
        TextAsset info = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		Translates result = new Translates();
        string[][] values = CsvParser.Parse(info.ToString());
        string[] header = null;
        foreach (string[] row in values)
        {
            // The first row only sets up the header and languages, e.g. "key,en,de" gives
            // ["en","de"].
            if (header == null)
            {
                header = row;
				result.languages = new string[header.Length - 1];
				for (int i = 1; i < header.Length; i++)
				{
					result.languages[i-1] = header[i];
				}
                continue;
            }
            Dictionary<string, string> line = null;
            for (int i = 0; i < row.Length; i++)
            {
                    // The first iteration, for cell 0, creates the row and registers its key.
                    // Later cells fill the row by header name.
                    if(line == null)
                    {
                        line = new Dictionary<string, string>();
                        // A duplicate normalized key makes Add throw, and the later row is
                        // dropped. For example, "Play" then "play " both become "play", so only
                        // the first row is kept.
                        try
                        {
                            var key = LanguageManager.ParseKey(row[0]);
                            result.Add(key, line);
                        }
                        catch(Exception)
                        {
                            break;
                        }
                    }
                    else
                    {
                        line.Add(header[i], row[i]);
                    }
                }
        }
		return result;
    }

	public void Save(string csvPath)
	{
	}
}

using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Texts of one language column of a Resources text file. The file is tab-separated: a header row
/// "key, column names...", then one key a row; "\n" in a text stands for a line break.
/// </summary>
public class Lang
{
    Dictionary<string, string> texts = new Dictionary<string, string>();

    public Lang(string resourcePath, string columnName)
    {
        TextAsset data = Resources.Load<TextAsset>(resourcePath);
        string[] lines = Regex.Split(data.text, "\n");
        int column = System.Array.IndexOf(Regex.Split(lines[0].TrimEnd('\r'), "\t"), columnName);

        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = Regex.Split(lines[i].TrimEnd('\r'), "\t");
            if (cells.Length > column)
                texts[cells[0]] = cells[column].Replace("\\n", "\n");
        }
    }

    // A key with no text comes back as it is.
    public string getString(string key)
    {
        string text;
        if (texts.TryGetValue(key, out text))
            return text;
        return key;
    }
}

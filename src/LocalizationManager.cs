using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The current language and the lookup of texts by key in the table Resources/Localization: one row
/// per key, one tab-separated column per language, in the order of Languages.
/// </summary>
public static class LocalizationManager
{
    /// <summary>
    /// Saved as an int; the language menu cycles from English to Українська, so they stay first and last.
    /// </summary>
    public enum Languages
    {
        English,
        Русский,
        Українська
    }

    public static Languages currentLanguage;

    private static Dictionary<string, string[]> _table;

    /// <summary>
    /// A key missing from the table, or without a text for the language, gives the key itself.
    /// </summary>
    public static string GetLocalizedText(string key)
    {
        if (_table == null)
        {
            LoadTable();
        }
        string[] texts;
        int column = (int)currentLanguage;
        if (_table.TryGetValue(key, out texts) && column < texts.Length && texts[column].Length > 0)
        {
            return texts[column];
        }
        return key;
    }

    private static void LoadTable()
    {
        _table = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null)
        {
            return;
        }
        string[] lines = asset.text.Replace("\r", "").Split('\n');
        // The first line names the languages.
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split('\t');
            if (cells.Length > 1)
            {
                string[] texts = new string[cells.Length - 1];
                System.Array.Copy(cells, 1, texts, 0, texts.Length);
                _table[cells[0]] = texts;
            }
        }
    }
}

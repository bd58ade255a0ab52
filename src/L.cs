using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localization from the table Resources/Text/localization: a tab-separated header of "key" and
/// the languages, then a row per key. Empty lines and lines starting with # are skipped; \n in a
/// cell is a line break.
/// </summary>
public class L
{
    private static Dictionary<string, string[]> table;
    private static int column;

    public class Localization
    {
        public static List<string> Locales = new List<string>();
        public static string CurrentLanguage;
    }

    /// <summary>
    /// Selects the language; an unknown one gives the first of the table.
    /// </summary>
    public static void Init(string language)
    {
        if (table == null)
        {
            Load();
        }
        column = Mathf.Max(0, Localization.Locales.IndexOf(language));
        Localization.CurrentLanguage = Localization.Locales.Count > 0 ? Localization.Locales[column] : language;
    }

    /// <summary>
    /// The text of the key in the current language, or the key itself when it has none.
    /// </summary>
    public static string _(string key)
    {
        string[] row;
        if (table != null && table.TryGetValue(key, out row) && column < row.Length && row[column].Length > 0)
        {
            return row[column];
        }
        return key;
    }

    private static void Load()
    {
        table = new Dictionary<string, string[]>();
        Localization.Locales.Clear();
        TextAsset asset = Resources.Load<TextAsset>("Text/localization");
        if (asset == null)
        {
            Debug.LogError("Localization table not found");
            return;
        }
        bool header = true;
        foreach (string rawLine in asset.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] cells = line.Split('\t');
            string[] texts = new string[cells.Length - 1];
            for (int i = 1; i < cells.Length; i++)
            {
                texts[i - 1] = cells[i].Replace("\\n", "\n");
            }
            if (header)
            {
                Localization.Locales.AddRange(texts);
                header = false;
            }
            else
            {
                table[cells[0]] = texts;
            }
        }
    }
}

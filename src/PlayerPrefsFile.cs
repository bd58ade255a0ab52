/*
 * Keeps string preferences in a dictionary loaded on first access from the prefs file through
 * Options.Deserialize. If that yields nothing, or something other than a string dictionary, the
 * dictionary starts empty.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// String preferences kept in a file in Options.DataPath.
/// </summary>
public class PlayerPrefsFile
{
    private static Dictionary<string, string> values;

    private static string FileName
    {
        get { return Path.Combine(Options.DataPath, "prefs"); }
    }

    private static Dictionary<string, string> Values
    {
        get
        {
            if (values == null)
            {
                values = Options.Deserialize(FileName) as Dictionary<string, string>;
            }
            if (values == null)
            {
                values = new Dictionary<string, string>();
            }
            return values;
        }
    }

    public static string GetString(string key, string defaultValue)
    {
        string value;
        // A missing key gives defaultValue; a stored value is returned even when it is empty.
        return Values.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        // Changes stay in memory until Save writes the whole dictionary and replaces the file.
        Values[key] = value;
    }

    public static void Save()
    {
        Options.Serialize(Values, FileName);
    }
}

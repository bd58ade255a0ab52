/*
 * Keeps one lazily loaded Options object as the save of settings, gems and level progress, written
 * with BinaryFormatter to the file "options" in Unity's persistent data folder. Instance reads
 * that file on first use and falls back to fresh defaults, which it saves at once. Each changing
 * method edits Instance and then calls Save. Serialize and Deserialize also serve other files,
 * such as the prefs store. The share methods build URL-escaped dialog links from the localized
 * share texts.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// The saved settings and gems, kept in one file in DataPath. Every save of the game goes through
/// Serialize and Deserialize.
/// </summary>
[Serializable]
public class Options
{
    private const string MarketLink = "https://play.google.com/store/apps/details?id=com.examplestudio.game";
    private const string ShareImage = "https://examplestudio.com/share/icon.png";
    private const string FacebookAppId = "000000000000000";

    private static Options instance;

    public int seed;
    public bool SoundOn;
    public int Gold;
    public bool[] LevelsPassed;
    public bool[] SocialsUsed;
    public bool VoteShowed;
    public bool FullVersion;

    public static string DataPath
    {
        get { return Application.persistentDataPath; }
    }

    private static string FileName
    {
        get { return Path.Combine(DataPath, "options"); }
    }

    public static Options Instance
    {
        get
        {
            if (instance == null)
            {
                // A missing or unreadable file, or one that holds another type, gives null here
                // and so leads to defaults.
                instance = Deserialize(FileName) as Options;
            }
            if (instance == null)
            {
                // A new seed makes saves left from an earlier install unreadable for this one.
                instance = new Options();
                instance.seed = UnityEngine.Random.Range(1, int.MaxValue);
                instance.SoundOn = true;
                // Ten flags, one per level; LevelPass indexes this array by level number, so that
                // number must lie in 0..9.
                instance.LevelsPassed = new bool[10];
                // VK, Facebook, Twitter.
                instance.SocialsUsed = new bool[3];
                // instance is already set, so Save's read of Instance returns it instead of
                // building another.
                Save();
            }
            return instance;
        }
    }

    public static void Save()
    {
        Serialize(Instance, FileName);
    }

    public static void Serialize(object obj, string path)
    {
        using (FileStream stream = File.Create(path))
        {
            new BinaryFormatter().Serialize(stream, obj);
        }
    }

    /// <summary>
    /// Null when the file is missing or cannot be read.
    /// </summary>
    public static object Deserialize(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        // Any failure to read, such as a corrupted file, is logged and treated as a missing file;
        // Instance then overwrites the file with defaults.
        try
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(string.Format("Can't read {0}: {1}", path, ex.Message));
            return null;
        }
    }

    public static void AddGems(int count)
    {
        Instance.Gold += count;
        Save();
    }

    /// <summary>
    /// Callers check the balance first.
    /// </summary>
    public static void BuyItem(int price)
    {
        Instance.Gold -= price;
        Save();
    }

    /// <summary>
    /// The first pass of a level gives one gem.
    /// </summary>
    public static void LevelPass(int level)
    {
        // The flag makes the gem a one-time reward: a second pass of level 3 finds LevelsPassed[3]
        // true, so it neither adds a gem nor saves.
        if (!Instance.LevelsPassed[level])
        {
            Instance.LevelsPassed[level] = true;
            Instance.Gold++;
            Save();
        }
    }

    public static void UseSocial(int index)
    {
        Instance.SocialsUsed[index] = true;
        Save();
    }

    public static void SetPayed()
    {
        Instance.FullVersion = true;
        Save();
    }

    public static string GetMarketLink
    {
        get { return MarketLink; }
    }

    public static string GetFacebookShareText()
    {
        return FacebookUrl(L._("share_text"), ShareImage);
    }

    public static string GetTwitterShareText()
    {
        return TwitterUrl(L._("share_text"));
    }

    public static string GetVkShareText()
    {
        return string.Format("http://vk.com/share.php?url={0}&image={1}&description={2}",
            WWW.EscapeURL(MarketLink), WWW.EscapeURL(ShareImage), WWW.EscapeURL(L._("share_text")));
    }

    public static string GetWinTextFB(string name, string levelName, int icon)
    {
        // icon picks the portrait picture by number, for example portrait_2 for icon 2.
        string image = string.Format("https://examplestudio.com/share/portrait_{0}.png", icon);
        return FacebookUrl(string.Format(L._("share_win_text"), name, levelName), image);
    }

    public static string GetWinTextTw(string name, string levelName)
    {
        return TwitterUrl(string.Format(L._("share_win_text"), name, levelName));
    }

    private static string FacebookUrl(string text, string image)
    {
        // The market link goes in both as link and as redirect_uri, each URL-escaped, along with
        // the text and the picture.
        return string.Format("https://m.facebook.com/dialog/feed?app_id={0}&link={1}&redirect_uri={1}&description={2}&picture={3}",
            FacebookAppId, WWW.EscapeURL(MarketLink), WWW.EscapeURL(text), WWW.EscapeURL(image));
    }

    private static string TwitterUrl(string text)
    {
        return string.Format("https://twitter.com/intent/tweet?text={0}&url={1}", WWW.EscapeURL(text), WWW.EscapeURL(MarketLink));
    }
}

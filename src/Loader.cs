using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's art and prefabs by their Resources paths: prefabs and sounds by their own name,
/// textures under Textures/, portraits under Portraits/, item icons under Items/.
/// </summary>
public class Loader
{
    private static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Drops the textures kept from the scene before.
    /// </summary>
    public static void Init()
    {
        textures.Clear();
    }

    public static Texture2D GetTexture(string name)
    {
        return LoadTexture("Textures/" + name);
    }

    public static Texture2D GetPortraitIcon(int index)
    {
        return LoadTexture("Portraits/portrait_" + index);
    }

    public static Texture2D GetItemIcon(int stuffId)
    {
        return LoadTexture("Items/" + stuffId);
    }

    public static Object GetObject(string name)
    {
        return Resources.Load(name);
    }

    public static T GetObject<T>(string name) where T : Object
    {
        return Resources.Load<T>(name);
    }

    // IMGUI asks for the same textures every frame, so each is loaded once.
    private static Texture2D LoadTexture(string path)
    {
        Texture2D texture;
        if (!textures.TryGetValue(path, out texture) || texture == null)
        {
            texture = Resources.Load<Texture2D>(path);
            textures[path] = texture;
        }
        return texture;
    }
}

using UnityEngine;

public class LoadSceneManager
{
    private static bool isLoading;

    /// <summary>
    /// The scene counts as loading until it calls DoneLoading.
    /// </summary>
    public static void LoadScene(string name)
    {
        isLoading = true;
        Application.LoadLevel(name);
    }

    public static void DoneLoading()
    {
        isLoading = false;
    }

    /// <summary>
    /// Covers the screen with a loading notice while a scene loads.
    /// </summary>
    public static void Progressbar()
    {
        if (!isLoading)
        {
            return;
        }
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Loader.GetTexture("pixel_b"));
        GUI.Label(new Rect(0, Screen.height * 0.45f, Screen.width, Screen.height * 0.1f), L._("loading"), "center");
    }
}

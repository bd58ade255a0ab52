using UnityEngine;

/// <summary>
/// The comic shown after the last level is won: a tap turns the page, and after the last page the
/// main menu loads.
/// </summary>
public class ComixGUI : MonoBehaviour
{
    private const int PageCount = 3;

    public static ComixGUI inst;

    private int page;

    void Awake()
    {
        inst = this;
        GameGUI.inst.IsShowComix = true;
    }

    public void OnGUICustom()
    {
        int shown = Mathf.Min(page, PageCount - 1);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Loader.GetTexture("comix_" + shown), ScaleMode.ScaleToFit);
    }

    public void Next()
    {
        if (page >= PageCount)
        {
            return;
        }
        page++;
        if (page == PageCount)
        {
            LoadSceneManager.LoadScene("mainMenu");
        }
    }
}

using UnityEngine;

public class ModalMessage
{
    public string Text;
    public bool ScrollInterface;
    public bool NeedClose;
    public float HideTime;

    public ModalMessage(string text, bool scrollInterface)
    {
        Text = text;
        ScrollInterface = scrollInterface;
    }

    /// <summary>
    /// Starts the fade out; GameGUI drops the message 0.25 s after HideTime.
    /// </summary>
    public void Hide()
    {
        NeedClose = true;
        HideTime = Time.timeSinceLevelLoad;
    }
}

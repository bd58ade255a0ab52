/*
 * Shows one yes/no question at a time through static state: AddMessage stores the text and the
 * action and raises isShow, and OnGUI, called on each IMGUI pass, draws a centred window and
 * lowers isShow when either button is pressed.
 */
using System;
using UnityEngine;

/// <summary>
/// A question with yes and no buttons; yes runs the action, both close the window.
/// </summary>
public class MessageWindow
{
    public static bool isShow;
    private static string text;
    private static Action onYes;

    /// <summary>
    /// A second call before an answer replaces the pending question and its action.
    /// </summary>
    public static void AddMessage(string message, Action yes)
    {
        text = message;
        onYes = yes;
        isShow = true;
    }

    public static void OnGUI()
    {
        float width = Screen.width * 0.8f;
        float buttonHeight = Screen.height * 0.08f;
        GUILayout.BeginArea(new Rect((Screen.width - width) / 2, 0, width, Screen.height));
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(string.Empty, "window");
        GUILayout.Label(text, "center");
        GUILayout.BeginHorizontal();
        if (GUIPlus.Button(L._("yes"), "greenButton", GUILayout.Height(buttonHeight)))
        {
            // Cleared before the action runs, so an action that calls AddMessage leaves its new
            // question showing.
            isShow = false;
            if (onYes != null)
            {
                onYes();
            }
        }
        if (GUIPlus.Button(L._("no"), "yellowButton", GUILayout.Height(buttonHeight)))
        {
            isShow = false;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }
}

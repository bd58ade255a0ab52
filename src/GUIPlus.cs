/*
 * Static helpers for immediate-mode GUI. They apply a cached skin with font sizes scaled to the
 * screen, wrap buttons so that a click plays the SoundManager click, and draw labels with an
 * inverted-color outline. They also pin screen coordinates to the screen edges. CheckFonts assigns
 * GUI.skin, and the overloads without a style read their styles from it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
	
public class GUIPlus
{
	/// <summary>
	/// Loaded from Resources on the first call and reused on later calls.
	/// </summary>
	static GUISkin skin;
	
	public static void CheckFonts()
	{
		if(skin == null)
		{
			skin = Resources.Load("Skin/MainSkin") as GUISkin;
		}
		
		GUI.skin = skin;

        CheckFontSize();
	}

    public static void CheckFontSize()
    {
        // The font size grows with the screen: 1920 + 1080 gives 3000 / 80 = 37 with integer
        // division.
        int fnSize = (Screen.height + Screen.width) / 80;
       
        GUI.skin.window.fontSize = fnSize;
        GUI.skin.label.fontSize = fnSize;
        GUI.skin.box.fontSize = fnSize;
        GUI.skin.button.fontSize = fnSize;
        GUI.skin.textArea.fontSize = fnSize;
        GUI.skin.textField.fontSize = fnSize;
        foreach(var item in GUI.skin.customStyles)
        {
			// The custom style named center.H2 gets two points more than every other custom style.
			if (item.name == "center.H2") {
				item.fontSize = fnSize + 2;
			} else {
				item.fontSize = fnSize;
			}
        }
    }
	
	#region System Stuff
	
	public static Vector2 ScreenCenter
	{
		get{
			// This uses integer division, so a width of 1023 gives a center x of 511.
			return new Vector2(Screen.width/2,Screen.height/2);
		}
	}
	
	public static Rect ScreenRect
	{
		get{
			return new Rect(0,0,Screen.width,Screen.height);
		}
	}
	
	public static bool Button(string text,GUIStyle style,params GUILayoutOption[] opts)
	{
		bool result = GUILayout.Button(text,style,opts);
		if (result) {
            SoundManager.Instance.Click();
        }
		return result;
	}
	
	public static bool Button(string text,params GUILayoutOption[] opts)
	{
		return Button(text,GUI.skin.button,opts);
	}
	
	public static bool Button(string text,string style,params GUILayoutOption[] opts)
	{
		// The string converts to the style of that name in the current skin, and that style is
		// then copied.
		return Button(text,new GUIStyle(style),opts);
	}

	public static void Label(string text,params GUILayoutOption[] opts)
	{
		Label(text,GUI.skin.label,opts);
	}

	public static void Label(string text,GUIStyle style,params GUILayoutOption[] opts)
	{
		// The outline copy uses the inverse of the text color at full alpha, so white text gets a
		// black outline.
		GUIStyle outlineStyle = new GUIStyle(style);
		Color col = style.normal.textColor;
		outlineStyle.normal.textColor = new Color(1-col.r,1-col.g,1-col.b,1);
		float offset = 1;
		// Space is reserved in the layout with the original style. The four offset copies and then
		// the main text are drawn by hand into that rect, with the main text last so it sits on
		// top.
		Rect pos = GUILayoutUtility.GetRect(new GUIContent(text),style,opts);
		GUI.Label(new Rect(pos.x - offset,pos.y - offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(new Rect(pos.x - offset,pos.y + offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(new Rect(pos.x + offset,pos.y - offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(new Rect(pos.x + offset,pos.y + offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(pos,text,style);
	}
	
	/// <summary>
	/// Draws the same outline as Label, but at a fixed rect rather than a layout slot.
	/// </summary>
	public static void GUILabel(Rect pos,string text,GUIStyle style)
	{
		GUIStyle outlineStyle = new GUIStyle(style);
		Color col = style.normal.textColor;
		outlineStyle.normal.textColor = new Color(1-col.r,1-col.g,1-col.b,1);
		float offset = 1;
		GUI.Label(new Rect(pos.x - offset,pos.y - offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(new Rect(pos.x - offset,pos.y + offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(new Rect(pos.x + offset,pos.y - offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(new Rect(pos.x + offset,pos.y + offset,pos.width,pos.height),text,outlineStyle);
		GUI.Label(pos,text,style);
	}

	public static string VerifyName(string text)
	{
		return text;
	}
	
	public static IEnumerable<T> GetEnumValues<T>()
	{
		// Cast is lazy, so values are converted only as the sequence is enumerated.
		return Enum.GetValues(typeof(T)).Cast<T>();
	}
	
	public static bool ButtonBlink(GUIStyle style,bool needBlink, params GUILayoutOption[] options)
	{
		// The button has no text, so its whole look comes from the style.
		bool result = GUILayout.Button(string.Empty,style,options) ;
		if (needBlink)
		{
			GUIStyle st = new GUIStyle(style);
			// When blinking, the style's pressed background is drawn over the button at half
			// alpha. GUI.color is then reset to white so later controls are not tinted.
			st.normal = st.active;
			GUI.color = new Color(1,1,1,0.5f);
			GUI.Box(GUILayoutUtility.GetLastRect(),string.Empty,st);
			GUI.color = Color.white;
		}
		if (result) {
            SoundManager.Instance.Click();
        }
		return result;
	}

    public static bool Button(Rect pos,string text)
    {
        return Button(pos,text,new GUIStyle("button"));
    }

    public static bool Button(Rect pos,string text,GUIStyle style)
    {
        bool result = GUI.Button(pos,text,style);
        if (result) {
            SoundManager.Instance.Click();
        }
        return result;
    }
	
	#endregion

    public static Vector3 NormalizeScreenCoords(Vector3 coords,out bool inScreen)
    {
        Vector3 result = coords;
        inScreen = true;
        // A negative z, which Camera.WorldToScreenPoint gives for points behind the camera, flips
        // the point to the opposite edge. On a 1920-wide screen, x = 1500 becomes 8, while x
        // exactly at the center stays as it is.
        if (coords.z < 0)
        {
            inScreen = false;
            if (coords.x > Screen.width / 2f)
            {
                result.x = 8;
            }
            if (coords.y > Screen.height / 2f)
            {
                result.y = 8;
            }
            if (coords.x < Screen.width / 2f)
            {
                result.x = Screen.width - 8;
            }
            if (coords.y < Screen.height / 2f)
            {
                result.y = Screen.height - 8;
            }
        }
        else
        {
            // In front of the camera each axis is clamped on its own to an 8-pixel margin: x = -40
            // becomes 8, and inScreen turns false.
            if (result.x > Screen.width)
            {
                result.x = Screen.width - 8;
                inScreen = false;
            }
            if (result.y > Screen.height)
            {
                result.y = Screen.height - 8;
                inScreen = false;
            }
            if (result.y < 0)
            {
                result.y = 8;
                inScreen = false;
            }
            if (result.x < 0)
            {
                result.x = 8;
                inScreen = false;
            }
        }
        return result;
    }
}

/*
 * Base for scripted levels. Subclasses set dm, and OnGUIControlled draws it as a tappable window
 * near the speaker that sets dm.Close when pressed. The window is forced enabled, and GUI.enabled
 * is restored afterwards.
 */
using UnityEngine;

public abstract class LevelClass : MonoBehaviour
{
	public bool IsActionInProgress;

	protected DialogMessage dm;

	private Rect messagePos;

	protected virtual void Start ()
	{
		
	}
	
	protected virtual void Update ()
	{
	
	}

	public virtual void OnGUIControlled()
	{
		var wasEnabled = GUI.enabled;
		GUI.enabled = true;
		GUIPlus.CheckFonts();
		var customWindow = new GUIStyle("window");
		customWindow.wordWrap = true;
		var c = (int)(Screen.width * 0.05f);
		customWindow.padding = new RectOffset(c, c, c, c);
		if (dm != null)
		{
			// Fallback anchor used when the message has no object. Otherwise the point one unit
			// above the object is projected to the screen, and only its x is used.
			var pos = new Vector3(Screen.width * 0.25f, Screen.width * 0.25f, 0);
			if (dm.Obj != null)
			{
				pos = Camera.main.WorldToScreenPoint(dm.Obj.transform.position + Vector3.up);
			}
			var rect = GUILayoutUtility.GetRect(new GUIContent(dm.Message), customWindow, GUILayout.Width(Screen.width * 0.8f));
			// Centred on the anchor's x and clamped to stay on screen. With a 1000 pixel screen,
			// an 800 pixel window and an anchor at 500, x is 100.
			var desiredPos = new Rect(Mathf.Clamp(pos.x - rect.width*0.5f, 0, Screen.width - rect.width),
				Screen.height * 0.15f,
				rect.width,
				rect.height);

			if (Event.current.type == EventType.Repaint)
			{
				messagePos = desiredPos;
			}

			// Tapping the message closes it; the later passes of the frame must not reopen it.
			if (GUI.Button(messagePos, dm.Message, customWindow))
			{
				dm.Close = true;
			}
		}
		GUI.enabled = wasEnabled;
	}
}

/*
 * A LevelClass that, on top of the base GUI, shows a rate prompt with yes and no buttons until the
 * player answers once. The answer is stored in Options.Instance.VoteShowed and saved, so later
 * level starts skip the prompt. Yes also opens the market link, and either answer is reported as
 * an analytics design event.
 */
using UnityEngine;
using DalriVex.Center;

public class LevelVoteFor : LevelClass
{
	bool needShow;
	
	public LevelVoteFor() : base()
	{
		
	}
	
	protected override void Start ()
	{
		base.Start();
		// This is read once at Start, and answering during the level clears it at once.
		needShow = !Options.Instance.VoteShowed;
	}
	
	public override void OnGUIControlled()
	{
	 	base.OnGUIControlled();
		if (needShow)
		{
			GUIStyle vBox = new GUIStyle();			
			int offsetHorizontal = (int)(Screen.width * 0.07f);
			int offsetVertical = (int)(Screen.height * 0.02f);
			vBox.padding = new RectOffset(offsetHorizontal,offsetHorizontal,offsetHorizontal,offsetVertical);
			
			float width = Screen.width*0.7f;
			GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, 0, width,Screen.height));
				
			GUILayout.FlexibleSpace();
			
			GUILayout.BeginVertical(string.Empty, vBox);
				GUILayout.FlexibleSpace();
				// These calls only reserve rects; the drawing happens after EndVertical so the
				// frame can sit underneath.
				Rect rectTitle = GUILayoutUtility.GetRect(new GUIContent(L._("vote_message")), "center.H2");
				GUILayout.FlexibleSpace();
				
				Rect rectYes = GUILayoutUtility.GetRect(new GUIContent(L._("vote_yes")), "button",GUILayout.Height(Screen.height*0.05f),GUILayout.ExpandWidth(true));
				GUILayout.Space(offsetVertical);
				Rect rectNo = GUILayoutUtility.GetRect(new GUIContent(L._("vote_no")), "button",GUILayout.Height(Screen.height*0.05f),GUILayout.ExpandWidth(true));
				GUILayout.Space(offsetVertical);
			GUILayout.EndVertical();
			
			// GetLastRect now returns the whole vertical group, so the frame texture is stretched
			// behind the title and both buttons.
			GUI.DrawTexture(GUILayoutUtility.GetLastRect(),Loader.GetTexture("message_frame_filled"),ScaleMode.StretchToFill);
			
			GUI.Label(rectTitle, new GUIContent(L._("vote_message")), "center.H2");
			
			if (GUI.Button(rectYes, L._("vote_yes"), "button")) {
				Application.OpenURL(Options.GetMarketLink);
				Debug.Log("open url: " + Options.GetMarketLink);
				needShow = false;
				Options.Instance.VoteShowed = true;
				Options.Save();
				SGAnalytics.NewDesignEvent("RateUs:Yes");
			}
			if (GUI.Button(rectNo, L._("vote_no"), "button")) {
				needShow = false;
				Options.Instance.VoteShowed = true;
				Options.Save();
				SGAnalytics.NewDesignEvent("RateUs:No");
			}
			
			GUILayout.FlexibleSpace();
			
			// Extra space below the last flexible space lifts the box above the vertical center.
			GUILayout.Space(Screen.height * 0.25f);
			
			GUILayout.EndArea();
		}
		
		GUI.color = Color.white;
	}
}

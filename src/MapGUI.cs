/*
 * Draws a full-screen level map overlay with the player's marker kept in view. Start picks a map
 * texture and a per-map vector from the current character's progress level. Update turns the main
 * camera's x and z into a point on that texture, using the vector's x and y as offsets and its z
 * as a factor, then places the texture so that point plus any drag sits at the screen centre.
 * TouchHelper callbacks add drag only while GameGUI shows the map and reset it otherwise.
 * OnGUICustom is not a Unity message, so it draws the map, rotated marker and overlay buttons only
 * when other code calls it.
 */
using UnityEngine;
using DalriVex.Center;
using System;

#pragma warning disable 0168    // variable declared but not used
#pragma warning disable 0219    // variable assigned but not used
#pragma warning disable 0414    // private field assigned but not used

public class MapGUI : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently woken instance.
	/// </summary>
	public static MapGUI inst=null;
	
	Texture2D levelImage = null;
	Texture2D blackPixel;
	Rect position;
	/// <summary>
	/// Last touch position, so each drag event adds only the movement since the previous one.
	/// </summary>
	Vector2 prewPos;
	Vector3[] StartPositions;
	int MapIndex;
	/// <summary>
	/// scale eases toward wantScale; the buttons change wantScale, and Update keeps it between 0.3
	/// and 3.
	/// </summary>
	float scale;
	float wantScale;
	Vector2 dragVector=Vector2.zero;
	/// <summary>
	/// Touches change dragVectorLerp, and dragVector follows it smoothly and offsets the map.
	/// </summary>
	Vector2 dragVectorLerp=Vector2.zero;
    /// <summary>
    /// Overlay button rects from the last repaint, in GUI coordinates.
    /// </summary>
    ListPlus<Rect> buttons;
    /// <summary>
    /// Held state of the zoom buttons at the last repaint, used to spot the first frame of a press.
    /// </summary>
    bool scalePlus = false;
    bool scaleMinus = false;
    /// <summary>
    /// Set by a touch-down on the shown map and cleared on touch-up, so only a touch that began on
    /// the map adds its final movement.
    /// </summary>
    bool OnControl;

    void Awake()
    {
        inst = this;
        inst.blackPixel = Loader.GetTexture("pixel_b");
    }

	/// <summary>
	/// Clears both drag vectors at once, so the view snaps back without easing and any drag in
	/// progress ends.
	/// </summary>
	public void CenterPlayer()
	{
		dragVector=Vector2.zero;
		dragVectorLerp=Vector2.zero;
        OnControl = false;
	}

	void Start () 
	{
		TouchHelper.Instance.OnTouchDownEvent += OnTouchDown;
		TouchHelper.Instance.OnDragEvent += OnTouchDrag;
		TouchHelper.Instance.OnTouchUpEvent += OnTouchUp;
        TouchHelper.Instance.Fading = 2;

        // ProgressLevel picks both the texture and the StartPositions entry, so it must be 0 to 9
        // to stay inside the ten-element array.
        MapIndex = CharacterManager.Current.ProgressLevel;
        levelImage = Loader.GetTexture("map_" + (MapIndex));
		scale=1;
		int size = levelImage.width;
		// A map narrower than the screen's shorter side starts at double size; a 512-pixel map on
		// a 1080-pixel-tall screen starts at scale 2.
		if(levelImage.width<Mathf.Min(Screen.width,Screen.height))
		{
			scale=2f;
		}
		wantScale=scale;
		StartPositions = new Vector3[10];
		StartPositions[0]=new Vector3(100,670,20.5f);
		StartPositions[1]=new Vector3(275,930,19);
		StartPositions[2]=new Vector3(100,745,20.3f);
		StartPositions[3]=new Vector3(270,960,18.5f);
		StartPositions[4]=new Vector3(75,765,21.5f);
		StartPositions[5]=new Vector3(208,920,23.5f);
		StartPositions[6]=new Vector3(165,900,25.7f);
		StartPositions[7]=new Vector3(100,922,20.55f);
		StartPositions[8]=new Vector3(90,834,22.6f);
		StartPositions[9]=new Vector3(140,922,17.35f);
        position = new Rect(0, 0, size * scale, size * scale);
    }
	
	void OnTouchDown(Vector2 pos,int id)
	{
		if(GameGUI.inst.IsShowMap)
		{
			prewPos=pos;
            OnControl = true;
            if (buttons != null)
            {
                foreach (Rect r in buttons)
                {
                    // Touch y counts up from the bottom while GUI rects count down from the top,
                    // so y is flipped before it is tested against the button rects.
                    if (r.Contains(new Vector2(pos.x, Screen.height - pos.y)))
                    {
                        return;
                    }
                }
            }
        }
        else
		{
			CenterPlayer();
		}
	}
	
	void OnTouchDrag(Vector2 pos,int id)
	{
		if(GameGUI.inst.IsShowMap)
		{			
			// Horizontal drag follows the finger and vertical drag is inverted, matching the GUI's
			// downward y axis.
			dragVectorLerp.x -= prewPos.x-pos.x;
			dragVectorLerp.y += prewPos.y-pos.y;
			prewPos=pos;		
		}
        else
		{
			CenterPlayer();
		}
	}
	
	void OnTouchUp(Vector2 pos,int id)
	{
        if (GameGUI.inst.IsShowMap && OnControl)
        {
            dragVectorLerp.x -= prewPos.x - pos.x;
            dragVectorLerp.y += prewPos.y - pos.y;
            OnControl = false;
        }
        else
        {
            CenterPlayer();
        }
	}

	void CheckPosition()
	{
		if(position.width<Screen.width)
		{
			position.x=GUIPlus.ScreenCenter.x-position.width/2;
		}
		else
		{
			if(position.x > 0) {position.x=0;}
			if(position.xMax < Screen.width)
			{
				position.x=Screen.width-position.width;
			}
		}
		
		if(position.height<Screen.height)
		{
			position.y=GUIPlus.ScreenCenter.y-position.height/2;
		}
		else
		{
			if(position.y > 0) {position.y=0;}
			if(position.yMax < Screen.height)
			{
				position.y=Screen.height-position.height;
			}
		}
	}
	
	void Update () 
	{
		position.x += TouchHelper.Instance.inertia.x * Screen.width * 0.01f;
        position.y -= TouchHelper.Instance.inertia.y * Screen.width * 0.01f;
        
		dragVector=Vector2.Lerp(dragVector,dragVectorLerp,Time.deltaTime*10);

		if(scalePlus)
		{
			// Holding plus divides wantScale by 1 - deltaTime each frame and minus multiplies it,
			// so at deltaTime 0.02 one frame turns 1 into about 1.0204 or 0.98.
			wantScale/=1-Time.deltaTime;
		}
		if(scaleMinus)
		{
			wantScale*=1-Time.deltaTime;
		}
		wantScale=Mathf.Clamp(wantScale,0.3f,3f);
		// Each frame scale covers 10 * deltaTime of the remaining gap to wantScale.
		scale=Mathf.Lerp(scale,wantScale,Time.deltaTime*10);
		position = new Rect(position.x, position.y, levelImage.width * scale, levelImage.height * scale);
				
		Vector2 point = Vector2.zero;
		// The point is (camera.x * factor + offset.x, -camera.z * factor + offset.y), all times
		// scale. With offset (100, 600), factor 20, scale 1 and the camera at x 2, z -3, the point
		// is (140, 660).
		point.x = Camera.main.transform.position.x * StartPositions [MapIndex].z * scale + StartPositions [MapIndex].x * scale;
		point.y = -Camera.main.transform.position.z * StartPositions [MapIndex].z * scale + StartPositions [MapIndex].y * scale;
        // The map is placed so the player's point lands at the screen centre, shifted by the eased
        // drag.
        position.x = Screen.width / 2 - point.x + dragVector.x;
        position.y = Screen.height / 2 - point.y + dragVector.y;
	}

    public void OnGUICustom()
    {        
        GUI.DrawTexture(GUIPlus.ScreenRect, blackPixel);

        if (levelImage != null)
        {
            GUI.DrawTexture(position, levelImage);
        }

        Vector2 point = Vector2.zero;
		point.x = Camera.main.transform.position.x * StartPositions[MapIndex].z * scale + StartPositions[MapIndex].x * scale;
		point.y = -Camera.main.transform.position.z * StartPositions[MapIndex].z * scale + StartPositions[MapIndex].y * scale;

        //draw player marker
        GUI.BeginGroup(position);
        float width = StartPositions[MapIndex].z*scale;
        // The direction value times 90 gives the rotation in degrees; GUI.matrix is saved and
        // restored so only the marker turns.
        float angle = ((int)PlayerController.inst.currentDirection * 90);
        Matrix4x4 oldMatrix = GUI.matrix;
        GUIUtility.RotateAroundPivot(angle, point);
        GUI.DrawTexture(new Rect(point.x-width/2,point.y-width/2,width,width),Loader.GetTexture("hero_map_icon"));
        GUI.matrix = oldMatrix;
        GUI.EndGroup();

        //OVERLAY
        float buttonSize = Screen.width * 0.1f;
        // The rect list is rebuilt on each repaint and AddButton only adds during repaint, so
        // OnTouchDown tests the rects from the last drawn frame.
        if (Event.current.type == EventType.repaint)
        {
            buttons = new ListPlus<Rect>();
        }

        // Overlay buttons are moved down by a tenth of the screen height unless FullVersion is
        // set.
        float offsetY = Screen.height * 0.1f;
        if (Options.Instance.FullVersion)
        {
            offsetY = 0;
        }
        if (GUIPlus.Button(new Rect(buttonSize * 0.2f, buttonSize * 0.2f + offsetY, buttonSize, buttonSize), string.Empty, "mapClose"))
        {
            GameGUI.inst.IsShowMap = false;
        }
        AddButton(new Rect(buttonSize * 0.2f, buttonSize * 0.2f + offsetY, buttonSize, buttonSize));

        GUILayout.BeginArea(new Rect(Screen.width - buttonSize * 1.2f, buttonSize * 0.2f + offsetY, buttonSize, Screen.height-buttonSize*0.4f));
        bool minusPressed = GUILayout.RepeatButton(string.Empty, "mapMinus", GUILayout.Width(buttonSize), GUILayout.Height(buttonSize));
        // The held state is sampled only during repaint. The first repaint with the button down
        // applies one 1.1 step, and after that Update keeps zooming while scaleMinus stays true.
        if (Event.current.type == EventType.repaint)
        {
            if (minusPressed && !scaleMinus)
            {
                wantScale /= 1.1f;
            }
            scaleMinus = minusPressed;
        }
        AddButton(GUILayoutUtility.GetLastRect());
        
        GUILayout.Space(buttonSize*0.2f);

        bool plusPressed = GUILayout.RepeatButton(string.Empty, "mapPlus", GUILayout.Width(buttonSize), GUILayout.Height(buttonSize));
        if (Event.current.type == EventType.repaint)
        {
            if (plusPressed && !scalePlus)
            {
                wantScale *= 1.1f;
            }
            scalePlus = plusPressed;
        }
        AddButton(GUILayoutUtility.GetLastRect());

        GUILayout.Space(buttonSize*0.2f);
        if (GUIPlus.Button(string.Empty, "mapCenter", GUILayout.Width(buttonSize), GUILayout.Height(buttonSize)))
        {
            Center();
        }
        AddButton(GUILayoutUtility.GetLastRect());

        GUILayout.EndArea();
    }

    void AddButton(Rect pos)
    {
        if (Event.current.type == EventType.repaint)
        {
            buttons.Add(pos);
        }
    }

    /// <summary>
    /// Clears only the target, so dragVector eases back in Update and the view glides to the player
    /// instead of snapping as CenterPlayer does.
    /// </summary>
    public void Center()
    {
        dragVectorLerp = Vector2.zero;
    }
}

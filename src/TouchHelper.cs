/*
 * Tracks touches by finger id between frames and raises down, drag and up events by comparing this
 * frame's Input.touches with the previous frame's. It also keeps the last touch position, a drag
 * inertia that decays each frame, and the per-frame change of that position as scroll. Awake
 * publishes the component as the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TouchHelper : MonoBehaviour
{
	private Vector2 prewDrag = new Vector2();
    public Vector2 inertia = Vector2.zero;
	public Vector2 scroll = Vector2.zero;
	private Vector2 scrollPos = new Vector2();
    public float Fading;
	
	private static TouchHelper instance;
	private Dictionary<int, Touch> touches;
	
	private int button_down = -1;
	
	public Vector2 InputPosition { get { return prewDrag; } }
	
	public static TouchHelper Instance { get { return instance; } }
	
    public event Action<Vector2, int> OnDragEvent;
    public event Action<Vector2, int> OnTouchDownEvent;
    public event Action<Vector2, int> OnTouchUpEvent;
	
    void Awake()
    {
        Fading = 1;
		instance = this;
        touches = new Dictionary<int, Touch>();
	}
	
	void Update()
	{
		// A finger absent from the previous dictionary fires down; drag is checked against the old
		// dictionary too, so a new finger gets no drag in its first frame.
		Dictionary<int, Touch> newTouches = new Dictionary<int, Touch>();
		
		foreach (Touch touch in Input.touches)
		{
			newTouches.Add(touch.fingerId, touch);
			if (!touches.ContainsKey(touch.fingerId))
			{
				OnTouchDown(touch.position, touch.fingerId);
			}
			
			if (touches.ContainsKey(touch.fingerId))
			{
				if (touch.deltaPosition.magnitude > 0)
				{
					OnDrag(touch.position, touch.fingerId);
				}
			}
		}
		// A finger missing from this frame fires up with the position recorded for it in the
		// previous frame.
		foreach (var touch in touches)
		{
			if (GetTouchByFinger(Input.touches, touch.Key) < 0)
			{
				OnTouchUp(touch.Value.position, touch.Value.fingerId);
			}
		}
		touches = newTouches;
		
        // Each frame removes deltaTime * Fading of the remaining inertia, about 1/60 at 60 fps
        // with Fading 1; once below 0.1 it snaps to zero.
        inertia = Vector2.Lerp(inertia, Vector3.zero, Time.deltaTime * Fading);
        if (inertia.magnitude < 0.1f)
            inertia = Vector2.zero;

		// OnTouchDown resets scrollPos, so a new touch produces no scroll jump.
		scroll = prewDrag - scrollPos;
		scrollPos = prewDrag;
	}
	private void OnTouchUp(Vector2 pos, int id)
	{
        if (OnTouchUpEvent != null)
            OnTouchUpEvent(pos, id);
	}
    private void OnTouchDown(Vector2 pos, int id)
	{
		prewDrag = pos;
		scrollPos = prewDrag;
		
        if (OnTouchDownEvent != null)
            OnTouchDownEvent(pos, id);
	}
    private void OnDrag(Vector2 pos, int id)
	{
        // Inertia is the drag delta since the last position, scaled by deltaTime.
        inertia = (pos - prewDrag) * Time.deltaTime;
        prewDrag = pos;
		
        if (OnDragEvent != null)
            OnDragEvent(pos, id);
	}
	
	private int GetTouchByFinger(Touch[] touches, int fingerId)
	{
		for (int i = 0; i < touches.Length; i++)
		{
			if (touches[i].fingerId == fingerId)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Flips Y because screen input counts from the bottom-left while GUI coordinates count from
	/// the top-left.
	/// </summary>
	public static Vector2 MouseToGUIPosition(Vector2 pos)
	{
		return new Vector2(pos.x, Screen.height - pos.y);
	}
}

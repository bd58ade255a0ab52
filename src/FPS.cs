/*
 * Averages per-frame rates over each updateInterval and stores the result in the static fpsRate,
 * which reads 1000 until the first interval ends. It also draws the result as a label.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	public float updateInterval = 0.5F;
	
	private float accum = 0;
	private int frames = 0;
	private float timeleft;
	private string text;
	public static float fpsRate = 1000f;
	
	void Start()
	{
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds timeScale/deltaTime, so a 0.02 s frame at normal speed adds 50.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			fpsRate = fps;
			text = System.String.Format("{0:F2} FPS",fps);
			
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(0,Screen.height*0.6f,Screen.width,Screen.height*0.05f), text);
	}
}

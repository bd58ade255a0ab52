/*
 * Destroys its GameObject after LifeTime seconds and, if FadeLight is set, fades the first Light
 * found in it or its children to zero over the same time.
 */
using UnityEngine;

public class AutoDestruct : MonoBehaviour
{	
	public float LifeTime;
	public bool FadeLight;
	Light lightMod;
	float intensity;
	float startTime;
	
	void Start()
	{
		Destroy(gameObject,LifeTime);
		if(FadeLight)
		{
			startTime = Time.timeSinceLevelLoad;
			lightMod = gameObject.GetComponentInChildren<Light>();
			if(lightMod != null)
				intensity = lightMod.intensity;
		}
	}
	
	void Update()
	{
		if(lightMod != null)
		{
			// This is the fraction of LifeTime elapsed, clamped to 0..1, so halfway through the
			// intensity is half the starting value.
			lightMod.intensity = Mathf.Lerp(intensity,0,Mathf.Clamp01((Time.timeSinceLevelLoad-startTime)/LifeTime));
		}
	}
}

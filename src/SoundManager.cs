/*
 * Provides a lazily created singleton that plays clips only while the saved sound option is on.
 * Init instantiates the SoundHolderPrefab and adds an AudioSource for non-positioned one-shots.
 * Positioned sounds instead use a temporary object or AudioSource.PlayClipAtPoint. Enabled reads
 * and writes Options.Instance.SoundOn and saves only when the value changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager 
{
	private GameObject sourceObject;
	private AudioSource sourceComponent;
	private SoundHolder holder;
	
	private static SoundManager inst;
	public static SoundManager Instance
	{
		get
		{
			if( inst == null )
			{
				inst = new SoundManager();
				// Init runs only on the first access to Instance.
				inst.Init();
			}
			return inst;
		}
	}
	
	public bool Enabled
	{
		get
		{
			return Options.Instance.SoundOn;
		}
		set
		{
			if( Options.Instance.SoundOn != value )
			{
				Options.Instance.SoundOn = value;
				Options.Save();
			}
		}
	}
	
	void Init()
	{
		sourceObject = GameObject.Instantiate( Loader.GetObject("SoundHolderPrefab") ) as GameObject;
		// Keeps the holder and its AudioSource alive across scene loads, so the cached instance
		// keeps valid references.
		GameObject.DontDestroyOnLoad(sourceObject);
		sourceComponent = sourceObject.AddComponent<AudioSource>();
		
		holder = sourceObject.GetComponent<SoundHolder>();
		footStepList = new ListPlus<AudioClip>();
		footStepList.AddRange(holder.FootSteps);
	}
	
	public void Click()
	{
		if (!Instance.Enabled)
		{
			return;
		}
		
		sourceComponent.PlayOneShot( holder.Click );
	}
	
	private ListPlus<AudioClip> footStepList;
	
	public void FootSteps(Vector3 position, float volume = 1)
	{
		if (!Instance.Enabled)
		{
			return;
		}
		
		// A holder with no footstep clips leaves the list empty, so the call only logs an error.
		if (footStepList.Count == 0)
		{
			Debug.LogError("footStepList is empty");
			return;
		}
		
		AudioSource.PlayClipAtPoint(footStepList.GetRandomValue(), position, volume);
	}
	
	public void Play(string sound, float volume = 1)
	{
		if (!Instance.Enabled)
		{
			return;
		}
		
		AudioClip clip = Loader.GetObject<AudioClip>(sound);
		if (clip == null)
		{
			Debug.LogWarning("Not found sound: " + sound);
			return;
		}
		
		sourceComponent.PlayOneShot(clip, volume);
	}
	
	public void Play(string sound, Vector3 position, float volume = 1)
	{
		if (!Instance.Enabled)
		{
			return;
		}
		
		// The clip is looked up twice.
		if (Loader.GetObject<AudioClip>(sound) == null)
		{
			Debug.LogWarning("Not found sound: " + sound);
			return;
		}
		
		PlayAtPoint(Loader.GetObject<AudioClip>(sound), position, volume);
	}
	
	
	/// <summary>
	/// Builds a throwaway source with linear falloff from 0 to 4 units, so the sound is heard only
	/// near position. The object is destroyed after 5 seconds, which cuts off any clip longer than
	/// that.
	/// </summary>
	private void PlayAtPoint(AudioClip sound, Vector3 position, float volume = 1)
	{
		GameObject go = new GameObject("sound_" + sound.name);
		go.transform.position = position;
		
		AudioSource audio = go.AddComponent<AudioSource>();
		audio.minDistance = 0;
		audio.maxDistance = 4;
		audio.rolloffMode = AudioRolloffMode.Linear;
		audio.PlayOneShot(sound, volume);
		
		GameObject.Destroy(go, 5);
	}
	
	/// <summary>
	/// This overload takes the clip directly instead of looking it up by name.
	/// </summary>
	public static void Play(AudioClip sound, Vector3 position, float volume = 1)
	{
		if (!Instance.Enabled)
		{
			return;
		}
		
		Instance.PlayAtPoint(sound, position, volume);
	}
	
}

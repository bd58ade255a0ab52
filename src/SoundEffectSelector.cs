/*
 * On start, plays one randomly chosen clip from SoundEffects on the attached AudioSource with
 * pitch varied by up to 5%, and logs a warning if there are no clips or no source.
 */
using UnityEngine;

public class SoundEffectSelector : MonoBehaviour
{
	public AudioClip[] SoundEffects;

	void Start()
	{
		if (SoundEffects == null || SoundEffects.Length == 0)
		{
			Debug.LogWarning(gameObject.name + " don't have SoundEffects");
			return;
		}
		
		if (audio != null)
		{
			// The integer Random.Range excludes its maximum, so every index from 0 to Length - 1
			// can be chosen.
			audio.clip = SoundEffects[Random.Range(0, SoundEffects.Length)];
			audio.pitch = Random.Range(0.95f, 1.05f);
			audio.Play();
		}
		else
		{
			Debug.LogWarning(gameObject.name + " don't have AudioSource component");
		}
	}

	void Update()
	{
	
	}
}

/*
 * Holds inspector-set clips that SoundManager reads: one click sound and a set of footsteps.
 */
using UnityEngine;

public class SoundHolder : MonoBehaviour 
{

	public AudioClip Click;
	public AudioClip[] FootSteps;
}

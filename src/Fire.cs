/*
 * Makes a light flicker and its object jitter. Every 0.2 s a coroutine picks new random targets,
 * and Update eases the intensity toward 80–100% of its starting value and the position to within
 * 0.15 units of its start.
 */
using System;
using System.Collections;
using UnityEngine;

public class Fire : MonoBehaviour
{
	float intensity;
	Vector3 pos;
	Vector3 randomPos;
	float rand;
	
	void Start () {
		intensity = light.intensity;
		pos = transform.localPosition;
		StartCoroutine(Changer());
	}
	
	void Update () {
		light.intensity = Mathf.Lerp(light.intensity,intensity * (rand * 0.2f + 0.8f), Time.deltaTime * 2);
		transform.localPosition = Vector3.Lerp(transform.localPosition,pos + randomPos * 0.15f,Time.deltaTime*4);
	}
	
	IEnumerator Changer()
	{
		while(true)
		{
			rand = UnityEngine.Random.value;
			randomPos = UnityEngine.Random.onUnitSphere;
			yield return new WaitForSeconds(0.2f);
		}
	}
}

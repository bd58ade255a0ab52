/*
 * On Awake, publishes its GameObject as a static instance; the last one to awaken replaces any
 * earlier one.
 */
using UnityEngine;

public class WorldBehaviour : MonoBehaviour 
{
	public static GameObject instance;
	
	void Awake()
	{
		instance = gameObject;
	}
	
	void Update() 
	{
		
	}
}

/*
 * Stores a mob's health and its position, copied into a serializable Vector3S.
 */
using UnityEngine;
using System;

[Serializable]
public class SaveMob
{
	public Vector3S Position;
	public float Health;
	
	public SaveMob(Vector3 pos, float health)
	{
		Position = new Vector3S(){ Value = pos };
		Health = health;
	}
}

/*
 * Holds a Vector3 as three public floats so it can be serialized; Value converts in both
 * directions.
 */
using UnityEngine;

[System.Serializable]
public class Vector3S
{
	public float x, y, z;
	
	public Vector3S()
	{
	}
	
	public Vector3 Value
	{
		get
		{
			return new Vector3(x, y, z);
		}
		
		set
		{
			x = value.x;
			y = value.y;
			z = value.z;
		}
	}
}

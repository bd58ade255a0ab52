/*
 * Holds a serializable From–To range, which the constructor orders so that From is not above To.
 * It can pick rounded values inside the range, and it can test or measure integers against it.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class CustomVector
{
	public float From;
	public float To;
	
	public CustomVector (float from, float to) {
		if (from > to) {
			From = to;
			To = from;
		} else {
			From = from;
			To = to;
		}
	}

	public float GetRandomValue () {
		return GetValueInRange(UnityEngine.Random.value);
	}

	public float GetValueInRange(float delta) {
		// Mathf.Round rounds halves to even, so From 1, To 4 and delta 0.5 give Round(2.5), which
		// is 2.
		return Mathf.Round(From + (To - From) * delta);
	}
	
	public bool Contain(int value)
	{
		return value > From && value < To || value == From || value == To ;
	}
	
	public float Progress(int value)
	{
		if(To == From)
			return 0;
		return (value - From) / (To - From);
	}
	
}

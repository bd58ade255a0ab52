/*
 * Plain data holders for displaying mob damage: a damage list with a time field, single damage
 * entries with a time and a screen position, and per-attack hit positions that can be averaged.
 */
using System.Collections.Generic;
using UnityEngine;

    public class MobHealthInfo
    {
        public float PrewTime;
        public List<MobDamageInfo> Damage;
		
		public MobHealthInfo()
		{
			Damage = new List<MobDamageInfo>();
		}
    }
	
	public class MobDamageInfo
	{
		public float Damage;
		public float Time;
		public Vector2 ScreenPos;
		
		public MobDamageInfo(float damage,float time, Vector2 pos)
		{
			Damage = damage;
			Time = time;
			ScreenPos = pos;
		}
	}
	
	//one info == one attack
	public class MobHitInfo
	{
		public List<Vector2> HitPositions;
		public List<Vector3> HitPointPositions;
		
		public MobHitInfo()
		{
			HitPositions = new List<Vector2>();
			HitPointPositions = new List<Vector3>();
		}
		
		/// <summary>
		/// Averages the recorded screen positions: (0,0) and (10,20) give (5,10), and an empty list
		/// gives zero.
		/// </summary>
		public Vector2 GetPosition()
		{
			if (HitPositions.Count == 0)
			{
				return Vector2.zero;
			}
			Vector2 result = Vector2.zero;
			foreach (Vector2 item in HitPositions)
			{
				result += item;
			}
			return result / HitPositions.Count;
		}
		
		/// <summary>
		/// Averages the world-space hit points in the same way, returning zero when none are
		/// recorded.
		/// </summary>
		public Vector3 GetPointPosition()
		{
			if (HitPointPositions.Count == 0)
			{
				return Vector3.zero;
			}
			Vector3 result = Vector3.zero;
			foreach (Vector3 item in HitPointPositions)
			{
				result += item;
			}
			return result / HitPointPositions.Count;
		}
	}

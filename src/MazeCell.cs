/*
 * Holds one grid cell's coordinates and its four wall states, all starting Close, and places the
 * cell in world space two units per cell.
 */
using UnityEngine;
using System;

[Serializable]
public class MazeCell
{
	public WallStatuEnum[] Walls;
	public int X;
	public int Y;

	public MazeCell(int x, int y)
	{
		X = x;
		Y = y;
		
		Walls = new WallStatuEnum[4];
		Walls[0] = WallStatuEnum.Close;
		Walls[1] = WallStatuEnum.Close;
		Walls[2] = WallStatuEnum.Close;
		Walls[3] = WallStatuEnum.Close;
	}
	
	/// <summary>
	/// Gives the centre of the cell; for X = 3 and Y = 0 the result is (7, 0.8, 1).
	/// </summary>
	public Vector3 WorldPosition
	{
		get
		{
			return new Vector3()
			{
				x = X * 2f + 1,
				y = 0.8f,
				z = Y * 2f + 1,
			};
		}
	}
	
	public override string ToString()
	{
		return string.Format("[MazeCell: X={0}, Y={1}]", X, Y);
	}
}

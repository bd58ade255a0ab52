/*
 * Builds a square grid of cells and carves a maze through it with a depth-first walk. Generate
 * starts at a random cell and knocks the wall toward a random neighbour whose four walls are still
 * closed. When no such neighbour remains, it backtracks through a stack. Afterwards Simplify opens
 * a few extra interior walls to add loops, and start and end cells are picked on the first and
 * last X columns. Generate draws only from the one System.Random, so a given size and seed always
 * give the same maze.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Maze
{
	public Direction StartDirection;
	public MazeCell EndPoint;
	public MazeCell StartPoint;
	public int Size;
	
	private MazeCell[,] cells;
	[NonSerialized]
	private System.Random random;
	
	/// <summary>
	/// This constructor leaves cells null and Size 0, so cells must be supplied through SetCells
	/// before Generate or Cells is used.
	/// </summary>
	public Maze()
	{
		random = new System.Random();
	}
	
	/// <summary>
	/// The seed comes from Unity's generator; the integer Range excludes its maximum, so
	/// int.MaxValue itself is never drawn.
	/// </summary>
	public Maze(int size)
		: this(size, UnityEngine.Random.Range(0, int.MaxValue))
	{
	}
	
	public Maze(int size, int seed)
	{
		random = new System.Random(seed);
		Size = size;
		
		cells = new MazeCell[size, size];
		for (int x = 0; x < size; x++)
		{
			for (int y = 0; y < size; y++)
			{
				cells[x, y] = new MazeCell(x, y);
			}
		}
	}
	
	public MazeCell[,] Cells { get { return cells; } }
	
	public void SetCells(MazeCell[,] cls)
	{
		cells = cls;
	}
	
	public void Generate()
	{
		Stack<MazeCell> stack = new Stack<MazeCell>();
		// A cell counts as unvisited while all its walls are Close, so cells handed in through
		// SetCells with open walls are treated as already visited.
		MazeCell current = cells[random.Next(Size), random.Next(Size)];
		stack.Push(current);
		while (stack.Count > 0)
		{
			List<MazeCell> neighbours = GetNeighbours(current);
			if (neighbours.Count > 0)
			{
				MazeCell next = neighbours[random.Next(neighbours.Count)];
				KnockWall(current, next);
				// Pushing current before moving lets the else branch return to it later; the loop
				// ends once every pushed cell has been popped.
				stack.Push(current);
				current = next;
			}
			else
			{
				current = stack.Pop();
			}
		}
		// Opens about 5% of Size squared extra walls: Size 20 gives (int)20.0 = 20, and Size 4
		// gives (int)0.8 = 0, so small mazes get none.
		Simplify((int)(Size * Size * 0.05));
		// Start lies in column X = 0 and end in column X = Size - 1, each at an independently
		// random Y.
		StartPoint = cells[0, random.Next(Size)];
		EndPoint = cells[Size - 1, random.Next(Size)];
	}
	
	/// <summary>
	/// Moving +Y opens wall 0 on the source and 2 on the target, -Y opens 2 and 0, -X opens 3 and
	/// 1, and +X opens 1 and 3. Each shared wall is opened from both sides, and cells that are not
	/// orthogonally adjacent change nothing.
	/// </summary>
	private void KnockWall(MazeCell from_cell, MazeCell to_cell)
	{
		// Knock down the nearest walls for two selected cels
		if (from_cell.X == to_cell.X && from_cell.Y == to_cell.Y - 1)
		{
			from_cell.Walls[0] = WallStatuEnum.Open;
			to_cell.Walls[2] = WallStatuEnum.Open;
		}
		else if (from_cell.X == to_cell.X && from_cell.Y == to_cell.Y + 1)
		{
			from_cell.Walls[2] = WallStatuEnum.Open;
			to_cell.Walls[0] = WallStatuEnum.Open;
		}
		else if (from_cell.Y == to_cell.Y && from_cell.X == to_cell.X + 1)
		{
			from_cell.Walls[3] = WallStatuEnum.Open;
			to_cell.Walls[1] = WallStatuEnum.Open;
		}
		else if (from_cell.Y == to_cell.Y && from_cell.X == to_cell.X - 1)
		{
			from_cell.Walls[1] = WallStatuEnum.Open;
			to_cell.Walls[3] = WallStatuEnum.Open;
		}
	}
	
	/// <summary>
	/// Returns in-grid orthogonal neighbours that are still fully walled, in the order -X, -Y, +X,
	/// +Y; Generate picks among them at random.
	/// </summary>
	private List<MazeCell> GetNeighbours(MazeCell cell)
	{
		List<MazeCell> neighbours = new List<MazeCell>();
		
		// Add unvisited neighbours to array
		if (cell.X - 1 >= 0 && AllWallsIntact(cells[cell.X - 1, cell.Y]))
		{
			neighbours.Add(cells[cell.X - 1, cell.Y]);
		}
		if (cell.Y - 1 >= 0 && AllWallsIntact(cells[cell.X, cell.Y - 1]))
		{
			neighbours.Add(cells[cell.X, cell.Y - 1]);
		}
		if (cell.X + 1 < Size && AllWallsIntact(cells[cell.X + 1, cell.Y]))
		{
			neighbours.Add(cells[cell.X + 1, cell.Y]);
		}
		if (cell.Y + 1 < Size && AllWallsIntact(cells[cell.X, cell.Y + 1]))
		{
			neighbours.Add(cells[cell.X, cell.Y + 1]);
		}
		
		return neighbours;
	}
	
	// Tests whether a cell has all walls intact
	private bool AllWallsIntact(MazeCell cell)
	{
		// Test for all walls intact
		return cell.Walls[2] == WallStatuEnum.Close && cell.Walls[3] == WallStatuEnum.Close
			&& cell.Walls[1] == WallStatuEnum.Close && cell.Walls[0] == WallStatuEnum.Close;
	}
	
	private void Simplify(int iterations)
	{
		// Knock down cells in random locations to create more open space/less maze-like
		// We don't want to knock down any cells ON the border
		for (int i = 0; i < iterations; i++)
		{
			// The upper bound of Next is exclusive, so for Size of at least 3 both coordinates lie
			// in 1..Size-2 and every ±1 neighbour stays inside the grid.
			int rand_x = random.Next(1, Size - 1);
			int rand_y = random.Next(1, Size - 1);
			
			MazeCell remove_cell = cells[rand_x, rand_y];
			MazeCell adjacent_cell = null;
			
			// Find an adjacent cell randomly
			int direction = random.Next(4); // Up/Down/Left/Right
			if (direction == 0)
			{
				adjacent_cell = cells[rand_x + 1, rand_y];
			}
			else if (direction == 1)
			{
				adjacent_cell = cells[rand_x - 1, rand_y];
			}
			else if (direction == 2)
			{
				adjacent_cell = cells[rand_x, rand_y + 1];
			}
			else
			{
				adjacent_cell = cells[rand_x, rand_y - 1];
			}
			
			// If the chosen wall is already open, this call leaves both cells as they were.
			KnockWall(remove_cell, adjacent_cell);
		}
	}
}

/*
 * Runs a breadth-first search over maze cells, stepping through any wall that is not Close to the
 * neighbour in the matching direction, and records each step's predecessor in PathPoint. A found
 * path is then read back from the end cell. AsyncFinder runs the search as a coroutine on the grid
 * passed to StartFinding and marks each path cell with a green cube. FindPath is a static variant
 * that also refuses moves blocked by a physics ray and returns the path or null. BuildWorldGrath
 * works the other way, raycasting the scene to derive each cell's walls and storing them in the
 * given WorldOptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// A search node whose Previous links back toward the start; on the start node Previous stays null.
/// </summary>
public class PathPoint
{
	public MazeCell Point;
	public PathPoint Previous;
	public PathPoint(MazeCell point)
	{
		Point = point;
	}
}

public class PathFinder : MonoBehaviour 
{
	public static PathFinder inst;
	/// <summary>
	/// Maps a wall index, read as the integer of a Direction, to a one-cell grid step; it is built
	/// lazily by whichever entry point runs first.
	/// </summary>
	private static Dictionary<Direction, Vector2> dirs;
	
	/// <summary>
	/// A negative value means the search has no limit on expanded nodes.
	/// </summary>
	private int findLen = -1;
	private PathPoint endPoint, startPoint;
	private MazeCell[,] Cells;
	private Transform parentTransform;
	private int cnt;
	private WorldOptions worldOptions;
	private int size = 6;

	
	private Maze maze;
	private Queue<PathPoint> queue;
	private List<MazeCell> visitedCells;

	public static float BuildingProgress;

	void Start()
	{
		inst = this;
		BuildingProgress = 1;
		
		Loader.Init();
	}
	
	private static Vector3 GetDirection(Direction direction)
	{
		return new Vector3(dirs[direction].x, 0, dirs[direction].y);
	}
	
	public void StartFinding(MazeCell from, MazeCell to, MazeCell[,] cells, Transform parent)
	{
		Cells = cells;
		parentTransform = parent;
		StartCoroutine(AsyncFinder(from, to));
	}
	
	private IEnumerator AsyncFinder(MazeCell from, MazeCell to)
	{
		if (dirs == null)
		{
			dirs = new Dictionary<Direction, Vector2>();
			dirs.Add(Direction.Forward, new Vector2(0, 1));
			dirs.Add(Direction.Right, new Vector2(1, 0));
			dirs.Add(Direction.Backward, new Vector2(0, -1));
			dirs.Add(Direction.Left, new Vector2(-1, 0));
		}
		
		startPoint = new PathPoint(from);
		endPoint = new PathPoint(to);
		
		List<PathPoint> path = new List<PathPoint>();
		cnt = 0;
		
		visitedCells = new List<MazeCell>();

		queue = new Queue<PathPoint>();
		queue.Enqueue(startPoint);
		// The search begins one second after StartFinding is called.
		yield return new WaitForSeconds(1);
		
		System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
		// cnt++ counts dequeues: with findLen 5, cnt runs 0 to 4 through the test, so at most five
		// nodes are expanded.
		while (queue.Count > 0 && (cnt++ < findLen || findLen < 0))
		{
			PathPoint current = queue.Dequeue();
			if (current.Point == endPoint.Point)
			{
				Debug.Log("find!!");
				// The walk stops at the start node, so path lists cells from end toward start
				// without the start itself; if start equals end, path is empty.
				while (current.Previous != null)
				{
					path.Add(current);
					current = current.Previous;
				}
				break;
			}
			// Cells are marked at dequeue rather than enqueue, so a cell can sit in the queue
			// several times before it is first expanded; the Contains check below only skips cells
			// already expanded.
			visitedCells.Add(current.Point);
			
			for (int i = 0; i < current.Point.Walls.Length; i++)
			{
				if (current.Point.Walls[i] != WallStatuEnum.Close)
				{
					Vector2 dir = dirs[(Direction)i];
					// Precondition: no cell has a non-Close wall facing outside the grid, or this
					// index leaves the array.
					MazeCell c = Cells[current.Point.X + (int)dir.x, current.Point.Y + (int)dir.y];
					if (visitedCells.Contains(c))
					{
						continue;
					}
					PathPoint p = new PathPoint(c);
					p.Previous = current;
					queue.Enqueue(p);
					// The debug line stays visible for 1000 seconds in the Scene view.
					Debug.DrawLine(p.Point.WorldPosition, current.Point.WorldPosition, Color.red, 1000);
				}
			}
		}
		sw.Stop();
		// if founds path - building
		foreach (var p in path)
		{
			// Cubes sit at y 0 without colliders and are parented to the transform given to
			// StartFinding.
			CreateObj(PrimitiveType.Cube, p.Point.WorldPosition, parentTransform).renderer.material.color = Color.green;
		}
		
		yield return new WaitForSeconds(0.001f);
	}
	
	/// <summary>
	/// steps limits dequeues the same way findLen does, and a negative value means unlimited.
	/// Returns null if the end is not reached before the queue empties or the limit runs out;
	/// otherwise returns end-to-start cells without the start.
	/// </summary>
	public static List<PathPoint> FindPath(MazeCell[,] cells, MazeCell from, MazeCell to, int steps)
	{
		if (dirs == null)
		{
			dirs = new Dictionary<Direction, Vector2>();
			dirs.Add(Direction.Forward, new Vector2(0, 1));
			dirs.Add(Direction.Right, new Vector2(1, 0));
			dirs.Add(Direction.Backward, new Vector2(0, -1));
			dirs.Add(Direction.Left, new Vector2(-1, 0));
		}
		PathPoint startPoint = new PathPoint(from);
		PathPoint endPoint = new PathPoint(to);
		
		List<PathPoint> path = null;
		int cnt = 0;
		
		List<MazeCell> visitedCells = new List<MazeCell>();
		
		System.Collections.Generic.Queue<PathPoint> queue = new System.Collections.Generic.Queue<PathPoint>();
		queue.Enqueue(startPoint);
		
		
		while (queue.Count > 0 && (cnt++ < steps || steps < 0)) 
		{
			PathPoint current = queue.Dequeue();
			if (current.Point == endPoint.Point)
			{
				path = new List<PathPoint>();
				while (current.Previous != null)
				{
					path.Add(current);
					current = current.Previous;
				}
				break;
			}
			visitedCells.Add(current.Point);
			
			for (int i = 0; i < current.Point.Walls.Length; i++)
			{
				if (current.Point.Walls[i] != WallStatuEnum.Close)
				{
					// The ray is 2 units long, one full cell spacing, so any collider before the
					// neighbour's centre blocks the move even though the wall is open.
					if (!Physics.Raycast(current.Point.WorldPosition, new Vector3(dirs[(Direction)i].x, 0, dirs[(Direction)i].y), 2))
					{
						Vector2 dir = dirs[(Direction)i];
						MazeCell c = cells[current.Point.X + (int)dir.x, current.Point.Y + (int)dir.y];
						if (visitedCells.Contains(c))
						{
							continue;
						}
						PathPoint p = new PathPoint(c);
						p.Previous = current;
						queue.Enqueue(p);
						Debug.DrawLine(p.Point.WorldPosition, current.Point.WorldPosition, Color.red, 2);
					}
				}
			}
		}
		
		return path;
	}
	
	private static GameObject CreateObj(PrimitiveType type, Vector3 position, Transform parent)
	{
		GameObject obj = GameObject.CreatePrimitive(type);
		// Once the deferred Destroy runs, the marker no longer takes part in physics queries such
		// as the rays in FindPath.
		GameObject.Destroy(obj.collider);
		
		
		obj.transform.position = new Vector3(position.x, 0, position.z);
		obj.transform.localScale = Vector3.one * 0.8f;
		obj.transform.parent = parent;
		return obj;
	}
	
	/// <summary>
	/// Wraps each neighbour behind a non-Close wall in a new PathPoint, with no visited filtering
	/// and no Previous link.
	/// </summary>
	private List<PathPoint> GetNearest(PathPoint point)
	{
		List<PathPoint> neighbours = new List<PathPoint>();
		
		// Add unvisited neighbours to array
		for (int i = 0; i < point.Point.Walls.Length; i++)
		{
			if (point.Point.Walls[i] != WallStatuEnum.Close)
			{
				Vector2 dir = dirs[(Direction)i];
				PathPoint p = new PathPoint(Cells[point.Point.X + (int)dir.x, point.Point.Y + (int)dir.y]);
				neighbours.Add(p);
			}
		}
		return neighbours;
	}
	
	public static void BuildWorldGrath(int size, WorldOptions worldOptions)
	{
		if (dirs == null)
		{
			dirs = new Dictionary<Direction, Vector2>();
			dirs.Add(Direction.Forward, new Vector2(0, 1));
			dirs.Add(Direction.Right, new Vector2(1, 0));
			dirs.Add(Direction.Backward, new Vector2(0, -1));
			dirs.Add(Direction.Left, new Vector2(-1, 0));
		}
		
		BuildingWorldGrath(size, worldOptions);
		
	}
	
	private static void BuildingWorldGrath(int size, WorldOptions worldOptions)
	{
		// Cells are stored flat at index x * size + y; for size 6, cell (2,3) lands at 15.
		MazeCell[] Cells = new MazeCell[size * size];

		GameObject marks = new GameObject();
		for (int x = 0; x < size; x++)
		{
			for (int y = 0; y < size; y++)
			{
				// Progress after each cell: for size 6, cell (0,0) gives 1/36 and cell (5,5) gives
				// 36/36 = 1.
				BuildingProgress = (x * size + y + 1) / (float)(size * size);
				
				MazeCell cell = new MazeCell(x, y);
				
				
				
				// A cell with no ground within 3 units below is fully closed, and the ray pass
				// below is skipped for it.
				if (!Physics.Raycast(cell.WorldPosition, Vector3.down, 3))
				{
					foreach (var item in dirs)
					{
						cell.Walls[(int)item.Key] = WallStatuEnum.Close;
					}
					Cells[x * size + y] = cell;
					continue;
				}
				foreach (var item in dirs)
				{
					
					RaycastHit hit;
					// The 1.6-unit ray stops short of the next centre 2 units away. A hit on layer
					// 9 or 10 marks the wall Trigger with a sphere marker, any other hit marks it
					// Close with a cube, and no hit leaves it Open.
					if (Physics.Raycast(cell.WorldPosition, GetDirection(item.Key), out hit, 1.6f))
					{
						if (hit.collider.gameObject.layer == 10 || hit.collider.gameObject.layer == 9)
						{
							cell.Walls[(int)item.Key] = WallStatuEnum.Trigger;
							GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
							// DestroyImmediate removes the collider at once, so the next rays in
							// this same loop cannot hit the marker just placed.
							GameObject.DestroyImmediate(go.collider);
							go.transform.localScale = new Vector3(0.5f, 1, 0.5f);
							// Markers sit one unit out, halfway toward the neighbour's centre.
							go.transform.position = cell.WorldPosition + GetDirection(item.Key) * 2 * 0.5f;
							go.transform.parent = marks.transform;
						}
						else
						{
							cell.Walls[(int)item.Key] = WallStatuEnum.Close;
							GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
							GameObject.DestroyImmediate(go.collider);
							go.transform.localScale = new Vector3(0.5f, 1, 0.5f);
							go.transform.position = cell.WorldPosition + GetDirection(item.Key) * 2 * 0.5f;
							go.transform.parent = marks.transform;
						}
					}
					else
					{
						cell.Walls[(int)item.Key] = WallStatuEnum.Open;
					}
				}
				Cells[x * size + y] = cell;
			}
		}
		// The whole grid is built in one call, so BuildingProgress has reached 1 by the time the
		// result replaces worldOptions.Cells.
		worldOptions.Cells = Cells;
	}

	void OnDestroy()
	{
		// Stops a running AsyncFinder when this object is destroyed.
		StopAllCoroutines();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			LoadSceneManager.LoadScene("mainMenu");
		}
	}
}

/*
 * Moves a mob one maze cell at a time and plays its animations. Move, called from elsewhere, picks
 * the next cell toward the player with PathFinder or picks a random open neighbor, then clears
 * Idle. Update eases the mob toward that cell and sets Idle again on arrival. OnAttack and OnDie,
 * set by the attack, hit and death routines, freeze movement. CurrentPoint must be set, as Init
 * does, before AbstarctPosition is read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobController : MonoBehaviour
{
	public bool Idle;
	public MazeCell CurrentPoint;
	Dictionary<Direction,Vector2> dirs;
	Vector3 ActualPosition;
	public MazeCell desiredPoint;
	Vector3 DesiredDirection;
	bool OnAttack;
	bool OnDie;
	
	/// <summary>
	/// Flattens a position to y = 0, the plane mobs move on, while AbstarctPosition restores the
	/// cell's height for distance checks and raycasts.
	/// </summary>
	protected Vector3 RealPosition(Vector3 position)
	{
		position.y = 0;
		return position;
	}
	
	public Vector3 AbstarctPosition
	{
		get
		{
			Vector3 abstractPosition = transform.position;
			abstractPosition.y = CurrentPoint.WorldPosition.y;
			return abstractPosition;
		}
	}
	
	bool IsNearPlayer
	{
		get
		{
			return Vector3.Distance(AbstarctPosition,GameBehaviour.inst.player.transform.position) < 4;
		}
	}
	
	Vector3 DesiredPosition
	{
		get
		{
			return RealPosition(desiredPoint.WorldPosition);
		}
	}
	
	public static MobController Init(MazeCell cell,GameObject inst)
	{
		MobController controller = inst.AddComponent<MobController>();
		inst.transform.position = controller.RealPosition(cell.WorldPosition);
		controller.ActualPosition = inst.transform.position;
		controller.CurrentPoint = cell;
		controller.Idle = true;
		return controller;
	}
	
	void Awake()
	{
		dirs = new Dictionary<Direction, Vector2>();
		dirs.Add(Direction.Forward,new Vector2(0,1));
		dirs.Add(Direction.Right,new Vector2(1,0));
		dirs.Add(Direction.Backward,new Vector2(0,-1));
		dirs.Add(Direction.Left,new Vector2(-1,0));
		// Higher layers override lower ones, so attack overrides gothit, gothit overrides run, and
		// run overrides the faint idle.
		animation["attack"].layer = 4;
		animation["gothit"].layer = 3;
		animation["run"].layer = 2;
		animation["idle"].layer = 1;
		animation["idle"].weight = 0.3f;
	}
	
	void Update()
	{	
		if (desiredPoint == null || OnAttack || OnDie || 
			Vector3.Distance(transform.position,GameBehaviour.inst.player.transform.position) > 8)
		{
			return ;
		}
		
		// A step into the player's cell, or into a cell another live mob holds or targets, is
		// cancelled by turning back to the current cell.
		if (desiredPoint == GameBehaviour.inst.player.CurrentPoint)
		{
			desiredPoint = CurrentPoint;
			DesiredDirection = -DesiredDirection;
		}
		foreach (MobController mob in GameBehaviour.inst.Mobs)
		{
			if (mob == null || mob == this || mob.OnDie)
			{
                continue;
			}
			if (desiredPoint == mob.CurrentPoint || desiredPoint == mob.desiredPoint)
			{
				desiredPoint = CurrentPoint;
				DesiredDirection = -DesiredDirection;
			}
		}
		
		transform.forward = Vector3.Slerp(transform.forward,DesiredDirection,Time.deltaTime*10).normalized;
		// Lerping with t = 2·deltaTime covers a fixed share of the remaining gap each frame: at 50
		// fps that is 4%, so the mob slows as it nears the cell.
		Vector3 nextPos = Vector3.Lerp(ActualPosition,DesiredPosition,Time.deltaTime*2f);
		// Speed is distance per second, and a speed below 0.1, or a paused frame, counts as
		// stopped and ends the run animation.
		float speed = (Vector3.Distance(ActualPosition,nextPos) / Time.deltaTime);
		if (Time.deltaTime == 0 || speed < 0.1f)
		{
			speed = 0;
		}
		ActualPosition = nextPos;
		transform.position = ActualPosition;
		// Within 0.3 units the cell counts as reached, and the next Move can plan another step.
		if (Vector3.Distance(ActualPosition,DesiredPosition) < 0.3f)
		{
			CurrentPoint = desiredPoint;
			Idle = true;
		}
		if (speed == 0)
		{
			animation.Stop("run");
		}
		else
		{
			animation.Blend("run",speed);
		}
	}
	
	public void Move()
	{
		if (OnDie)
		{
			return;
		}
		RaycastHit hit;
		// Items under the target cell, found by a 2-unit ray downward, are used with false whether
		// or not the mob then moves.
		if (desiredPoint != null && Physics.Raycast(desiredPoint.WorldPosition,-Vector3.up,out hit,2))
		{
			ControlledByPlayer[] coll = hit.collider.GetComponentsInChildren<ControlledByPlayer>();
			foreach (ControlledByPlayer item in coll)
			{
				item.UseItem(false);
			}
		}
		if (!Idle)
		{
			return;
		}

		if (CurrentPoint == GameBehaviour.inst.player.CurrentPoint)
		{
			MoveRandom();
			return;
		}
		
		// A null result falls back to a random step, the same as when the mob shares the player's
		// cell.
		List<PathPoint> points = PathFinder.FindPath(
			GameBehaviour.inst.maze.Cells,
			CurrentPoint,
			GameBehaviour.inst.player.CurrentPoint,
			15);
		if (points == null)
		{
			MoveRandom();
			return;
		}
		if (CharacterManager.Current.Health > 0 && points.Count > 1)
		{
			// The last entry of the path is taken as the next cell, and its offset from the
			// current cell sets the facing.
			Vector2 desiredDir = new Vector2(points[points.Count - 1].Point.X - CurrentPoint.X,
				points[points.Count - 1].Point.Y - CurrentPoint.Y);
			DesiredDirection = new Vector3(desiredDir.x,0,desiredDir.y).normalized;
			desiredPoint = points[points.Count - 1].Point;
			Debug.DrawLine(desiredPoint.WorldPosition,CurrentPoint.WorldPosition,Color.cyan,1);
			// If the next cell is the player's, the current cell replaces it, so the mob turns but
			// stays where it is.
			if (desiredPoint == GameBehaviour.inst.player.CurrentPoint)
			{
				desiredPoint = CurrentPoint;
			}
			Idle = false;
			animation.Play("run");
		}
	}
	
	void MoveRandom()
	{
		ListPlus<Direction> result = new ListPlus<Direction>();
		// Wall index i is read as a Direction, so Walls must follow the numeric order of the
		// Direction values used as keys in dirs.
		for (int i = 0; i < CurrentPoint.Walls.Length; i++)
		{
			if (CurrentPoint.Walls[i] != WallStatuEnum.Close)
			{
				// A direction also needs no collider within 2 units, and with none left the mob
				// stays idle.
				if (!Physics.Raycast(CurrentPoint.WorldPosition,new Vector3(dirs[(Direction)i].x,0,dirs[(Direction)i].y),2))
				{
					result.Add((Direction)i);
				}
			}
		}
		if (result.Count == 0)
		{
			return;
		}
		Direction direction = result.GetRandomValue();
		Vector2 dirVector = dirs[direction];
		DesiredDirection = new Vector3(dirVector.x,0,dirVector.y).normalized;
		desiredPoint = GameBehaviour.inst.maze.Cells[CurrentPoint.X + (int)dirVector.x,CurrentPoint.Y + (int)dirVector.y];
		Idle = false;
		animation.Play("run");
	}
	
	public void StartAttack(System.Action onHitFunc)
	{
		StartCoroutine(AttackCourutine(onHitFunc));
	}
	
	IEnumerator AttackCourutine(System.Action onHitFunc)
	{
		OnAttack = true;	
				
		animation.Stop("run");
		transform.forward = (GameBehaviour.inst.player.transform.position - AbstarctPosition).normalized;
		DesiredDirection = transform.forward;
		animation.Blend("attack",1);
		// The hit lands 0.5 s into the attack unless the mob died in the meantime, and a 2 s
		// recovery follows before movement resumes.
		yield return new WaitForSeconds(0.5f);
		if (!OnDie)
		{
			onHitFunc();
			yield return new WaitForSeconds(2);
		}
		OnAttack = false;
	}
	
	public void TakeDamage()
	{
		StartCoroutine(HittedCourutine());
	}
	
	public void Die()
	{
		OnDie = true;
		// Turning off the collider lets rays and physics pass through the corpse.
		collider.enabled = false;
		animation.Stop();
		animation.Play("die");
	}
	
	IEnumerator HittedCourutine()
	{
		// Getting hit pauses movement for 1.1 s through the same OnAttack flag.
		OnAttack = true;
		animation.Blend("gothit");
		yield return new WaitForSeconds(1.1f);
		OnAttack = false;
	}
}

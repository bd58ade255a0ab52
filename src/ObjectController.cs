using UnityEngine;

/// <summary>
/// A movable box: a drag across it pushes it one cell along the drag, taken relative to the way
/// the player faces.
/// </summary>
public class ObjectController : MonoBehaviour
{
    private const float Speed = 2f;

    public MazeCell currentPoint;
    private Vector2 startDragPos;

    public static ObjectController Init(MazeCell cell, GameObject obj)
    {
        ObjectController controller = obj.AddComponent<ObjectController>();
        controller.currentPoint = cell;
        obj.transform.position = controller.CellPosition;
        return controller;
    }

    /// <summary>
    /// The centre of the current cell at the box's own height.
    /// </summary>
    private Vector3 CellPosition
    {
        get
        {
            Vector3 position = currentPoint.WorldPosition;
            position.y = transform.position.y;
            return position;
        }
    }

    public void StartMove(Vector2 screenPos)
    {
        startDragPos = screenPos;
    }

    public void EndMove(Vector2 screenPos)
    {
        Vector2 drag = screenPos - startDragPos;
        // A short drag is a tap, which does not push.
        if (drag.magnitude < Screen.width * 0.05f)
        {
            return;
        }
        // Up the screen is away from the player, right is the player's right.
        int angle;
        if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y))
        {
            angle = drag.x > 0 ? 1 : 3;
        }
        else
        {
            angle = drag.y > 0 ? 0 : 2;
        }
        Push(PlayerController.Rorate(GameBehaviour.inst.player.currentDirection, angle));
    }

    private void Push(Direction dir)
    {
        Vector3 step = DirectionConverter.Convert(dir);
        if (currentPoint.Walls[(int)dir] == WallStatuEnum.Close || Physics.Raycast(currentPoint.WorldPosition, step, 2))
        {
            return;
        }
        MazeCell next = GameBehaviour.inst.maze.Cells[currentPoint.X + (int)step.x, currentPoint.Y + (int)step.z];
        if (IsTaken(next))
        {
            return;
        }
        currentPoint = next;
    }

    private bool IsTaken(MazeCell cell)
    {
        if (GameBehaviour.inst.player.CurrentPoint == cell)
        {
            return true;
        }
        foreach (MobController mob in GameBehaviour.inst.Mobs)
        {
            if (mob != null && (mob.CurrentPoint == cell || mob.desiredPoint == cell))
            {
                return true;
            }
        }
        foreach (ObjectController box in transform.parent.GetComponentsInChildren<ObjectController>())
        {
            if (box.currentPoint == cell)
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        Vector3 delta = CellPosition - transform.position;
        float step = Speed * Time.deltaTime;
        if (delta.magnitude <= step)
        {
            transform.position = CellPosition;
        }
        else
        {
            transform.position += delta.normalized * step;
        }
    }
}

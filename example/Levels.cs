// The levels a Unity build holds as prefabs (Levels/level_prefab_0..9), built here from the game's
// own Maze generator.
using System.Collections.Generic;
using UnityEngine;

public static class Levels
{
    public const int Count = 10;
    public const int Size = 6;

    static Vector2[] dirs = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) };
    static List<MazeCell>[] ways = new List<MazeCell>[Count];

    public static void Register()
    {
        for (int id = 0; id < Count; id++)
        {
            Resources.Register("Levels/level_prefab_" + id, Build(id));
            // MapGUI places the player on the level's map picture by its pixel size.
            var map = new Texture2D(1024, 1024);
            map.name = "map_" + id;
            Resources.Register("Textures/map_" + id, map);
        }
    }

    /// <summary>
    /// The level's shortest way from the start to the end cell, start first.
    /// </summary>
    public static List<MazeCell> Way(int id)
    {
        return ways[id];
    }

    public static Direction DirectionTo(MazeCell from, MazeCell to)
    {
        for (int i = 0; i < 4; i++)
        {
            if (from.X + (int)dirs[i].x == to.X && from.Y + (int)dirs[i].y == to.Y)
            {
                return (Direction)i;
            }
        }
        return Direction.Forward;
    }

    // The start cell holds the lever on its outer wall and faces a door to the next cell of the
    // way; the mob waits behind the door, and the chest stands by the first other closed wall.
    static GameObject Build(int id)
    {
        var maze = new Maze(Size, id + 1);
        maze.Generate();
        // The prefab is not in the scene yet, so no collider bars the search.
        var way = new List<MazeCell>();
        foreach (var point in PathFinder.FindPath(maze.Cells, maze.StartPoint, maze.EndPoint, -1))
        {
            way.Insert(0, point.Point);
        }
        way.Insert(0, maze.StartPoint);
        ways[id] = way;
        Direction first = DirectionTo(way[0], way[1]);

        var root = new GameObject("level_" + id);
        root.SetActive(false);
        var options = root.AddComponent<WorldOptions>();
        options.Size = Size;
        options.StartDirection = first;
        options.ItemDropLevelMin = 1 + id / 2;
        options.ItemDropLevelMax = 1 + (id + 1) / 2;
        options.Cells = new MazeCell[Size * Size];
        for (int x = 0; x < Size; x++)
        {
            for (int y = 0; y < Size; y++)
            {
                options.Cells[x * Size + y] = maze.Cells[x, y];
            }
        }
        root.AddComponent<WorldBehaviour>();

        Child(root, "startPoint", maze.StartPoint.WorldPosition).transform.forward = Vector(first);
        Child(root, "endPoint", maze.EndPoint.WorldPosition);
        // A thin box on each closed wall, as the door has: a cell builds its walls ahead and to the
        // right, and those behind and to the left only on the maze's edge.
        foreach (var cell in maze.Cells)
        {
            for (int i = 0; i < 4; i++)
            {
                int x = cell.X + (int)dirs[i].x;
                int y = cell.Y + (int)dirs[i].y;
                bool inside = x >= 0 && y >= 0 && x < Size && y < Size;
                if (cell.Walls[i] == WallStatuEnum.Close && (i < 2 || !inside))
                {
                    Box(Child(root, "wall", cell.WorldPosition + Vector((Direction)i)), i % 2 == 0 ? new Vector3(2, 1.6f, 0.2f) : new Vector3(0.2f, 1.6f, 2));
                }
            }
        }

        var door = Child(root, "door", (way[0].WorldPosition + way[1].WorldPosition) * 0.5f);
        Box(door, first == Direction.Forward || first == Direction.Backward ? new Vector3(2, 1.6f, 0.2f) : new Vector3(0.2f, 1.6f, 2));
        door.AddComponent<Animation>();
        var doorOpen = door.AddComponent<DoorOpen>();
        doorOpen.Status = ObjectActionEnum.Close;
        var condition = new ActivationCondition();
        condition.Activator = "lever";
        condition.StatusToOpen = ObjectActionEnum.Open;
        doorOpen.ActivationConditions = new ActivationCondition[] { condition };

        var lever = Child(root, "lever", way[0].WorldPosition + Vector(Direction.Left) * 0.85f);
        Box(lever, Vector3.one * 0.3f);
        var leverAnimation = lever.AddComponent<Animation>();
        leverAnimation.AddClip(new AnimationClip(), "lever_open");
        leverAnimation.AddClip(new AnimationClip(), "lever_close");
        var control = lever.AddComponent<ControlledByPlayer>();
        control.Status = ObjectActionEnum.Close;
        control.AnimationOnOpen = "lever_open";
        control.AnimationOnClose = "lever_close";
        control.InterfaceType = InterfaceTypeEnum.InterfaceOnly;
        var action = new ObjectActionClass();
        action.Target = door;
        action.Action = ObjectActionEnum.Open;
        control.ActionsOnOpen = new ObjectActionClass[] { action };
        control.ActionsOnClose = new ObjectActionClass[0];

        MazeCell chestCell;
        Direction chestWall;
        FindWall(way, out chestCell, out chestWall);
        var chestObject = Child(root, "chest", chestCell.WorldPosition + Vector(chestWall) * 0.7f);
        Box(chestObject, Vector3.one * 0.6f);
        chestObject.transform.forward = -Vector(chestWall);
        chestObject.AddComponent<Animation>().AddClip(new AnimationClip(), "opening");
        var chest = chestObject.AddComponent<Container>();
        chest.Status = ObjectActionEnum.Close;
        chest.DropQuality = DropQualityEnum.Normal;
        chest.DropRate = 1;
        chest.FixedItems = new int[0];

        var mobs = Child(root, "mobs", Vector3.zero);
        var mobObject = Child(mobs, "mob", way[2].WorldPosition);
        Box(mobObject, new Vector3(1, 3.2f, 1));
        var animation = mobObject.AddComponent<Animation>();
        foreach (var clip in new string[] { "attack", "gothit", "run", "idle", "die" })
        {
            animation.AddClip(new AnimationClip(), clip);
        }
        var mob = mobObject.AddComponent<MobClass>();
        mob.MaxHealth = 30 + 10 * id;
        mob.Health = mob.MaxHealth;
        mob.Damage = 10 + 2 * id;
        mob.Exp = 60 + 20 * id;
        mob.DropQuality = DropQualityEnum.Simple;
        mob.FixedItems = new int[0];
        return root;
    }

    // The first closed wall along the way other than the lever's.
    static void FindWall(List<MazeCell> way, out MazeCell cell, out Direction wall)
    {
        foreach (var c in way)
        {
            for (int i = 0; i < 4; i++)
            {
                if (c.Walls[i] == WallStatuEnum.Close && (c != way[0] || (Direction)i != Direction.Left))
                {
                    cell = c;
                    wall = (Direction)i;
                    return;
                }
            }
        }
        cell = way[0];
        wall = Direction.Left;
    }

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    static void Box(GameObject go, Vector3 size)
    {
        go.AddComponent<BoxCollider>().size = size;
    }

    static Vector3 Vector(Direction direction)
    {
        return new Vector3(dirs[(int)direction].x, 0, dirs[(int)direction].y);
    }
}

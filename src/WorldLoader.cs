/*
 * Builds a level from its prefab and persists its changing state per level and player. Load
 * instantiates the prefab, installs far lightmaps and light probes, rebuilds the Maze grid from
 * WorldOptions, counts keys in containers, then overlays any saved state through LoadWorld before
 * resolving the start and end cells. A save is a ten-element array written with Options.Serialize
 * and read back by fixed index, so writer and reader must keep the same slot order. The Android
 * routines store dictionaries directly, while the Ios ones flatten them into name/value pairs with
 * BuildRecord and rebuild them with GetRecord; SaveWorld and LoadWorld route to the Android pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class WorldLoader : GameBehaviour
{
    /// <summary>
    /// Asynchronous Resources load of Levels/level_prefab_{id}; the request is returned without
    /// waiting on it.
    /// </summary>
    public static ResourceRequest LoadPrefab(int id)
    {
        return Resources.LoadAsync<GameObject>("Levels/level_prefab_" + id);
    }

    /// <summary>
    /// Returns the maze with StartPoint and EndPoint set; playerId selects the save file. Errors in
    /// lightmap loading and in restoring saved state are logged and loading goes on, but the
    /// WorldOptions, startPoint and endPoint lookups run outside any try block.
    /// </summary>
    public static Maze Load(Object prefab,int id, int playerId)
    {
        GameObject world = Instantiate(prefab) as GameObject;
		
		try
		{
			var lightmaps = new List<LightmapData>();
			// Loads up to five far lightmaps, lvl_{id}_LightmapFar-0 to -4, stopping at the first
			// missing index, so numbering must run unbroken from 0.
			for (int i = 0; i < 5; i++)
			{
				var map = Resources.Load(string.Format("Levels/lightmaps/lvl_{0}_LightmapFar-{1}",id,i)) as Texture2D;
				if (map == null) break;
		        var lightmapData = new LightmapData();
		        lightmapData.lightmapFar = map;
		        lightmaps.Add(lightmapData);
			}
			// If the probes asset is missing, probes is null and is still assigned below.
			var probes = Resources.Load(string.Format("Levels/lightmaps/lvl_{0}_LightProbes",id)) as LightProbes;

			// Copies the list into an array for LightmapSettings.lightmaps; when no maps are found
			// the array is empty.
			var lightmapsArray = new LightmapData[lightmaps.Count];
			for (int i = 0; i < lightmaps.Count; i++)
			{
				lightmapsArray[i] = lightmaps[i];
			}
				
			LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
		    LightmapSettings.lightmaps = lightmapsArray;
		    LightmapSettings.lightProbes = probes;
		}
		catch(Exception ex)
		{
			Debug.LogError("Error in load lightmaps: " + ex.Message);
		}
		
		
		LevelClassInstance = world.GetComponentInChildren<LevelClass>();

        WorldOptions options = world.GetComponent<WorldOptions>();
	    GameBehaviour.worldOptions = options;
        Maze maze = new Maze();
        maze.Size = options.Size;
        maze.StartDirection = options.StartDirection;
        // Cells is stored flat, row by row: index i goes to row i/Size, column i%Size, so with
        // Size 4, i = 9 lands in cells[2,1].
        MazeCell[,] cells = new MazeCell[options.Size, options.Size];
        for (int i = 0; i < options.Cells.Length; i++)
        {
            cells[i/options.Size, i%options.Size] = options.Cells[i];
        }
        maze.SetCells(cells);

       
        #region keys
        // A pending progress reset is applied and the player saved before the world save is read
        // below.
        if (CharacterManager.Current.NeedRestartLevelProgress)
        {
            CharacterManager.Current.NeedRestartLevelProgress = false;
            CharacterManager.Current.RestartLevelProgress();
            CharacterManager.SavePlayer(playerId);
        }

                    
        // Key counts for item ids 6 to 9 start at zero on every load and are then counted from
        // container FixedItems.
        options.Keys = new Dictionary<int, int>
        {
            {6, 0},
            {7, 0},
            {8, 0},
            {9, 0},
        };
        #endregion

        bool showScriptObjects = true;
        try
        {
            foreach (Container container in world.GetComponentsInChildren<Container>())
            {
                foreach (var itemId in container.FixedItems)
                {
                    // Each occurrence counts, so two copies of item 7 give Keys[7] = 2; other item
                    // ids are ignored.
                    if (options.Keys.ContainsKey(itemId)) options.Keys[itemId]++;
                }
            }

            // LoadWorld returns true when a save was applied, which hides _scriptObjects; without
            // a save it is shown.
            showScriptObjects = !LoadWorld(world,maze,id,playerId);
           
            var scriptsObject = GameObject.Find("_scriptObjects");
            
            if (scriptsObject != null) scriptsObject.SetActive(showScriptObjects);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("error in LoadWorld:" + ex.Message);
        }

        

        var startPositionMap = world.transform.FindChild("startPoint").position;
        var endPositionMap = world.transform.FindChild("endPoint").position;
        // Cells are 2 units apart with centres on odd coordinates: x = 5 gives RoundToInt(2.5 -
        // 0.5) = 2. startPoint is read after LoadWorld may have moved it to the saved player
        // position.
        var indexX = Mathf.RoundToInt(startPositionMap.x / 2 - 0.5f);
        var indexZ = Mathf.RoundToInt(startPositionMap.z / 2 - 0.5f);
        maze.StartPoint = cells[indexX, indexZ];
        indexX = Mathf.RoundToInt(endPositionMap.x / 2 - 0.5f);
        indexZ = Mathf.RoundToInt(endPositionMap.z / 2 - 0.5f);
        maze.EndPoint = cells[indexX, indexZ];

        return maze;
    }

    /// <summary>
    /// One file per level and player under Application.persistentDataPath, e.g. world_3p1 for level
    /// 3, player 1.
    /// </summary>
    public static string GetSaveFileName(int id, int playerId)
    {
        return Path.Combine(Application.persistentDataPath, string.Format("world_{0}p{1}", id,playerId));
    }

	/// <summary>
	/// Both entry points use the Android format, so dictionaries are serialized as objects, not as
	/// pair arrays.
	/// </summary>
	public static void SaveWorld(GameObject world, int id, int playerId)
    {
        SaveWorldAndroid(world, id, playerId);
    }
    public static bool LoadWorld(GameObject world, Maze maze, int id, int playerId)
    {
        return LoadWorldAndroid(world, maze, id, playerId);
    }


    /// <summary>
    /// Objects are keyed by game object name, so names must match between the scene that saves and
    /// the one that loads.
    /// </summary>
    public static void SaveWorldAndroid(GameObject world, int id, int playerId)
    {

        var mobs = new Dictionary<string, SaveMob>();
        foreach (MobClass mob in world.GetComponentsInChildren<MobClass>())
        {
            // Mobs without a Controller are not saved, so LoadWorldAndroid destroys them on the
            // next load.
            if (mob.Controller == null)
                continue;

                // Dictionary.Add throws on a repeated mob name, which stops the save at this
                // point.
                mobs.Add(mob.gameObject.name, new SaveMob(mob.Controller.CurrentPoint.WorldPosition, mob.Health));
        }

        var droppedItems = new List<SaveItem>();
        foreach (DroppedItem dItem in world.GetComponentsInChildren<DroppedItem>())
        {
            droppedItems.Add(new SaveItem(dItem.transform.position, dItem.item));
        }

        var usableobjectsStatuses = new Dictionary<string, ObjectActionEnum>();
        foreach (UsableObjectBehaviour uobj in world.GetComponentsInChildren<UsableObjectBehaviour>())
        {
            if (!usableobjectsStatuses.ContainsKey(uobj.gameObject.name))
                usableobjectsStatuses.Add(uobj.gameObject.name, uobj.Status);
        }

        var doorOpenConditions = new Dictionary<string, ActivationCondition[]>();
        foreach (DoorOpen door in world.GetComponentsInChildren<DoorOpen>())
        {
            // A duplicate door name is logged and skipped, so the first door's conditions are kept.
            if (doorOpenConditions.ContainsKey(door.gameObject.name))
            {
                Debug.LogWarning("error in door " + door.gameObject.name + " " +
                                 door.transform.parent.gameObject.name);
                continue;
            }
            doorOpenConditions.Add(door.gameObject.name, door.ActivationConditions);
        }

        var bigBoxes = new Dictionary<string, MazeCell>();
        // Also keyed with Add, so names must be unique here too; the value is the object's current
        // cell.
        foreach (ObjectController o in world.GetComponentsInChildren<ObjectController>())
        {
            bigBoxes.Add(o.gameObject.name, o.currentPoint);
        }
        

        var controlledByplayer = new Dictionary<string, ObjectActionEnum>();
        // A repeated name keeps the first status and logs a warning.
        foreach (InteractiveObject o in world.GetComponentsInChildren<InteractiveObject>())
        {
            if (!controlledByplayer.ContainsKey(o.gameObject.name))
                controlledByplayer.Add(o.gameObject.name, o.Status);
            else
                Debug.LogWarning("Need to check object: " + o.gameObject.name);
        }

        var stage = 0;
        var table = world.GetComponentInChildren<AlchemistTable>();
        if (table != null)
        {
            stage = table.progress; 
        }

        // The player's current cell and facing become the level's start, so a load resumes where
        // the save was made.
        var startPosition = new Vector3S { Value = GameBehaviour.inst.player.CurrentPoint.WorldPosition };
        var startDirection = GameBehaviour.inst.player.currentDirection;

        // Slot order is the file format: 0 position, 1 direction, 2 a constant true that the
        // loaders skip, 3 mobs, 4 dropped items, 5 usable statuses, 6 door conditions, 7 box
        // cells, 8 interactive statuses, 9 alchemist stage.
        var record = new object[]
        {
            startPosition,
            startDirection,
            true,
            mobs,
            droppedItems,
            usableobjectsStatuses,
            doorOpenConditions,
            bigBoxes,
			controlledByplayer,
			stage
        };
        Options.Serialize(record, GetSaveFileName(id, playerId));
    }
    
    /// <summary>
    /// Same snapshot as SaveWorldAndroid, but each dictionary slot is stored as [name, value] pairs
    /// through BuildRecord; the dropped-item list is kept as a list.
    /// </summary>
    public static void SaveWorldIos(GameObject world, int id, int playerId)
    {

        var mobs = new Dictionary<string, SaveMob>();
        foreach (MobClass mob in world.GetComponentsInChildren<MobClass>())
        {
            if (mob.Controller == null)
                continue;

            mobs.Add(mob.gameObject.name, new SaveMob(mob.Controller.CurrentPoint.WorldPosition, mob.Health));
        }

        var droppedItems = new List<SaveItem>();
        foreach (DroppedItem dItem in world.GetComponentsInChildren<DroppedItem>())
        {
            droppedItems.Add(new SaveItem(dItem.transform.position, dItem.item));
        }

        var usableobjectsStatuses = new Dictionary<string, ObjectActionEnum>();
        foreach (UsableObjectBehaviour uobj in world.GetComponentsInChildren<UsableObjectBehaviour>())
        {
            if (!usableobjectsStatuses.ContainsKey(uobj.gameObject.name))
                usableobjectsStatuses.Add(uobj.gameObject.name, uobj.Status);
        }

        var doorOpenConditions = new Dictionary<string, ActivationCondition[]>();
        foreach (DoorOpen door in world.GetComponentsInChildren<DoorOpen>())
        {
            if (doorOpenConditions.ContainsKey(door.gameObject.name))
            {
                Debug.LogWarning("error in door " + door.gameObject.name + " " +
                                 door.transform.parent.gameObject.name);
                continue;
            }
            doorOpenConditions.Add(door.gameObject.name, door.ActivationConditions);
        }

        var bigBoxes = new Dictionary<string, MazeCell>();
        foreach (ObjectController o in world.GetComponentsInChildren<ObjectController>())
        {
            bigBoxes.Add(o.gameObject.name, o.currentPoint);
        }
        

        var controlledByplayer = new Dictionary<string, ObjectActionEnum>();
        foreach (InteractiveObject o in world.GetComponentsInChildren<InteractiveObject>())
        {
            if (!controlledByplayer.ContainsKey(o.gameObject.name))
                controlledByplayer.Add(o.gameObject.name, o.Status);
            else
                Debug.LogWarning("Need to check object: " + o.gameObject.name);
        }

        var stage = 0;
        var table = world.GetComponentInChildren<AlchemistTable>();
        if (table != null)
        {
            stage = table.progress; 
        }

        var startPosition = new Vector3S { Value = GameBehaviour.inst.player.CurrentPoint.WorldPosition };
        var startDirection = GameBehaviour.inst.player.currentDirection;

        var record = new object[]
        {
            startPosition,
            startDirection,
            true,
           BuildRecord(mobs),
            droppedItems,
           BuildRecord(usableobjectsStatuses),
            BuildRecord(doorOpenConditions),
            BuildRecord(bigBoxes),
			BuildRecord(controlledByplayer),
			stage
        };
        Options.Serialize(record, GetSaveFileName(id, playerId));
    }

    /// <summary>
    /// Deletes this character's save for its current level, so the next Load starts from prefab
    /// state; File.Delete does not throw when the file is absent.
    /// </summary>
    public static void RestoreStartLevel(CharacterClass pl)
    {
        File.Delete(GetSaveFileName(pl.ProgressLevel, pl.Id));
    }

    /// <summary>
    /// Applies a save onto the freshly instantiated world and returns true, or returns false with
    /// no changes when Options.Deserialize gives null. Slots are read at the indices
    /// SaveWorldAndroid writes, and a cast throws if the file holds another layout.
    /// </summary>
    public static bool LoadWorldAndroid(GameObject world, Maze maze, int id, int playerId)
    {

        var loaded = (object[])Options.Deserialize(GetSaveFileName(id, playerId));
        if (loaded == null)
            return false;

        // Moves the startPoint marker to the saved player cell; Load then resolves maze.StartPoint
        // from it.
        world.transform.FindChild("startPoint").position = ((Vector3S)loaded[0]).Value;
        maze.StartDirection = (Direction)((int)loaded[1]);

        var mobs = (Dictionary<string, SaveMob>)loaded[3];
        var droppedItems = (List<SaveItem>)loaded[4];
        var usableobjectsStatuses = (Dictionary<string, ObjectActionEnum>)loaded[5];
        var doorOpenConditions = (Dictionary<string, ActivationCondition[]>)loaded[6];
        var bigBoxes = (Dictionary<string, MazeCell>)loaded[7];
        var controlledByplayer = (Dictionary<string, ObjectActionEnum>)loaded[8];
        int stage = (int) loaded[9];

        foreach (DoorOpen door in world.GetComponentsInChildren<DoorOpen>())
        {
            // A door missing from the save keeps its prefab conditions and logs a warning.
            if (doorOpenConditions.ContainsKey(door.gameObject.name))
                door.ActivationConditions = doorOpenConditions[door.gameObject.name];
            else
                Debug.LogWarning("LoadWorld:doorOpenConditions wrong item --> " + door.gameObject.name);

        }

        foreach (UsableObjectBehaviour uobj in world.GetComponentsInChildren<UsableObjectBehaviour>())
        {
            if (usableobjectsStatuses.ContainsKey(uobj.gameObject.name))
                uobj.Status = usableobjectsStatuses[uobj.gameObject.name];
            else
                Debug.LogWarning("LoadWorld:usableobjectsStatuses wrong item --> " + uobj.gameObject.name);
        }

        foreach (MobClass mob in world.GetComponentsInChildren<MobClass>())
        {
            // Mobs not in the save are destroyed; the rest get their saved health and position.
            if (mobs.ContainsKey(mob.gameObject.name))
            {
                var sMob = mobs[mob.name];
                mob.Health = sMob.Health;
                mob.transform.position = sMob.Position.Value;
            }
            else
            {
                Destroy(mob.gameObject);
            }
        }

        foreach (var item in droppedItems)
        {
            
            Database.DropItem(item.Item, item.Position.Value,true);
        }

        // Boxes are restored through the direct children of the scene object movingObjects, not
        // through ObjectController components as when saving, so those child names must match the
        // saved ones.
        var bigBoxesObject = GameObject.Find("movingObjects");
        if (bigBoxesObject != null)
            foreach (Transform box in bigBoxesObject.transform)
            {
                if (bigBoxes.ContainsKey(box.gameObject.name))
                    box.transform.position = bigBoxes[box.gameObject.name].WorldPosition;
                else
                    Debug.LogWarning("LoadWorld:bigBoxes wrong item --> " + box.gameObject.name);
            }

        foreach (InteractiveObject o in world.GetComponentsInChildren<InteractiveObject>())
        {
            if (controlledByplayer.ContainsKey(o.gameObject.name))
                o.Status = controlledByplayer[o.gameObject.name];
            else
                Debug.LogWarning("LoadWorld:controlledByplayer wrong item --> " + o.gameObject.name);
        }

        var table = world.GetComponentInChildren<AlchemistTable>();
        if (table != null)
        {
            // Set right after Instantiate, before the table's Start runs, so Start's SetProgress
            // shows the matching flasks.
            table.progress = stage;
        }

        return true;
    }
    /// <summary>
    /// Reader for the SaveWorldIos layout: the same steps as LoadWorldAndroid, except the
    /// dictionary slots are rebuilt from pair arrays with GetRecord.
    /// </summary>
    public static bool LoadWorldIos(GameObject world, Maze maze, int id, int playerId)
    {

        var loaded = (object[])Options.Deserialize(GetSaveFileName(id, playerId));
        if (loaded == null)
            return false;

        world.transform.FindChild("startPoint").position = ((Vector3S)loaded[0]).Value;
        maze.StartDirection = (Direction)((int)loaded[1]);

        var mobs = GetRecord<SaveMob>(loaded[3]);
        var droppedItems = (List<SaveItem>)loaded[4];
        var usableobjectsStatuses = GetRecord<ObjectActionEnum>(loaded[5]);
            var doorOpenConditions = GetRecord<ActivationCondition[]>(loaded[6]);
        var bigBoxes = GetRecord<MazeCell>(loaded[7]);
        var controlledByplayer = GetRecord<ObjectActionEnum>(loaded[8]);
        int stage = (int) loaded[9];

        foreach (DoorOpen door in world.GetComponentsInChildren<DoorOpen>())
        {
            if (doorOpenConditions.ContainsKey(door.gameObject.name))
                door.ActivationConditions = doorOpenConditions[door.gameObject.name];
            else
                Debug.LogWarning("LoadWorld:doorOpenConditions wrong item --> " + door.gameObject.name);

        }

        foreach (UsableObjectBehaviour uobj in world.GetComponentsInChildren<UsableObjectBehaviour>())
        {
            if (usableobjectsStatuses.ContainsKey(uobj.gameObject.name))
                uobj.Status = usableobjectsStatuses[uobj.gameObject.name];
            else
                Debug.LogWarning("LoadWorld:usableobjectsStatuses wrong item --> " + uobj.gameObject.name);
        }

        foreach (MobClass mob in world.GetComponentsInChildren<MobClass>())
        {
            if (mobs.ContainsKey(mob.gameObject.name))
            {
                var sMob = mobs[mob.name];
                mob.Health = sMob.Health;
                mob.transform.position = sMob.Position.Value;
            }
            else
            {
                Destroy(mob.gameObject);
            }
        }

        foreach (var item in droppedItems)
        {
            
            Database.DropItem(item.Item, item.Position.Value,true);
        }

        var bigBoxesObject = GameObject.Find("movingObjects");
        if (bigBoxesObject != null)
            foreach (Transform box in bigBoxesObject.transform)
            {
                if (bigBoxes.ContainsKey(box.gameObject.name))
                    box.transform.position = bigBoxes[box.gameObject.name].WorldPosition;
                else
                    Debug.LogWarning("LoadWorld:bigBoxes wrong item --> " + box.gameObject.name);
            }

        foreach (InteractiveObject o in world.GetComponentsInChildren<InteractiveObject>())
        {
            if (controlledByplayer.ContainsKey(o.gameObject.name))
                o.Status = controlledByplayer[o.gameObject.name];
            else
                Debug.LogWarning("LoadWorld:controlledByplayer wrong item --> " + o.gameObject.name);
        }

        var table = world.GetComponentInChildren<AlchemistTable>();
        if (table != null)
        {
            table.progress = stage;
        }

        return true;
    }
    
    /// <summary>
    /// Inverse of BuildRecord: raw must be an object[] of two-element object[] holding a string
    /// name and a T value; a repeated name throws in Add.
    /// </summary>
    private static Dictionary<string, T> GetRecord<T>(object raw)
    {
        var dict = new Dictionary<string, T>();
        var pairs = (object[]) raw;
        foreach (var pair in pairs)
        {
            var nameAndValue = (object[]) pair;
            dict.Add((string) nameAndValue[0], (T) nameAndValue[1]);
        }
        return dict;
    }

    /// <summary>
    /// Flattens a dictionary into an object[] of [key, value] pairs in enumeration order, e.g.
    /// {a:1, b:2} becomes [[a,1],[b,2]]; an empty dictionary yields an empty array.
    /// </summary>
    private static object BuildRecord<T>(Dictionary<string, T> dict)
    {
        var result = new object[dict.Count];
        var i = 0;
        foreach (var item in dict)
        {
            result[i++] = new object[] { item.Key, item.Value};
        }
        return result;
    }
}

/*
 * Runs a maze level. Awake starts loading the level prefab, and FixedUpdate polls that request
 * until it is done. It then builds the maze once, places the player, mobs and moving objects, and
 * starts a coroutine that moves nearby mobs and autosaves. Update shakes and settles the camera,
 * fires a fully charged weapon and loops ambient sounds. A touch first grabs a movable object,
 * then picks up a dropped item, and otherwise starts a weapon charge; on release, objects under
 * the finger are used or the charge is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameBehaviour : MonoBehaviour
{
    public static GameBehaviour inst;

    [HideInInspector]
    public Maze maze;

    public ResourceRequest mazePrefabRequest;
    public PlayerController player;
    /// <summary>
    /// Time.timeSinceLevelLoad of the last autosave, set in Awake and after each save; TicTac saves
    /// again once 120 seconds have passed since then.
    /// </summary>
    public static float lastSave;
    /// <summary>
    /// Start time of the current camera shake; Update shakes the camera only while less than one
    /// second has passed since this time.
    /// </summary>
    private float tremorTime;
    private bool endGame;

    public static WorldOptions worldOptions;
    public static LevelClass LevelClassInstance;

    public List<MobController> Mobs;

    private MobClass hittedMob;
    private Vector2 startDragPos;
    private Transform swingTransform;
    private List<Vector3> hitPositions;
    /// <summary>
    /// Use actions queued by ActivateObjects and run in OnTouchUp, keyed by GameObject so each
    /// object is used at most once per release.
    /// </summary>
    private Dictionary<GameObject, Action> usesList;
    /// <summary>
    /// Object grabbed in OnTouchDown; while set, OnTouchUp only ends its move.
    /// </summary>
    private ObjectController objectControllerToucheed;

    void Awake()
    {
        // Later instances overwrite inst, so it always points at the most recent GameBehaviour.
        GameBehaviour.inst = this;
        maze = null;
        GameBehaviour.lastSave = Time.timeSinceLevelLoad;
        // Update plays ambient clips through this AudioSource.
        gameObject.AddComponent<AudioSource>();
        if (GameInfo.Current == null) return;
        if (GameInfo.Current.Type == GameType.Survival) return;
        switch (GameInfo.Current.Type)
        {
            case GameType.NormalGame:
                // Only a NormalGame starts a prefab request, and FixedUpdate waits on this request
                // before building anything.
                mazePrefabRequest = WorldLoader.LoadPrefab(CharacterManager.Current.ProgressLevel);
                break;
        }
    }

    private IEnumerator TicTac()
    {
        // Mobs stay still for three seconds, then get one step per second until OnDestroy sets
        // endGame.
        yield return new WaitForSeconds(3);
        while (!endGame)
        {
            if (GameGUI.inst != null && !GameGUI.inst.IsCinematic)
            {
                foreach (var m in Mobs)
                {
                    // Only mobs within 16 units of the player move. An exception from one mob is
                    // logged so the rest still move on that tick.
                    if (m != null && Vector3.Distance(m.transform.position, player.transform.position) < 16)
                    {
                        try
                        {
                            m.Move();
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("error in IEnumerator TicTac(). " + ex.Message + ex.StackTrace);
                        }
                    }
                }
            }
            // Autosaves at most every 120 seconds, and only while the game status is Normal.
            if (GameGUI.inst.GameStatus == GameStatusEnum.Normal && Time.timeSinceLevelLoad > lastSave + 120)
            {
                CharacterManager.SavePlayer(CharacterManager.Current.Id);
                WorldLoader.SaveWorld(WorldBehaviour.instance, CharacterManager.Current.ProgressLevel, CharacterManager.Current.Id);
                GameBehaviour.lastSave = Time.timeSinceLevelLoad;
                Debug.Log("SaveGame");
            }
            yield return new WaitForSeconds(1);
        }
    }

    public void ShakeCamera()
    {
        tremorTime = Time.timeSinceLevelLoad;
    }

    void FixedUpdate()
    {
        // Once maze is set, the rest of this method never runs again, so the level setup happens
        // exactly once.
        if (maze != null)
        {
            return;
        }

        if (!mazePrefabRequest.isDone)
        {
            return;
        }
        maze = WorldLoader.Load(mazePrefabRequest.asset, CharacterManager.Current.ProgressLevel, CharacterManager.Current.Id);

        // The request is cleared once its asset has been turned into the maze.
        mazePrefabRequest = null;
        player = GameObject.Find("player").AddComponent<PlayerController>();
        player.CurrentPoint = maze.StartPoint;
        player.currentDirection = maze.StartDirection;
        player.transform.rotation = GameObject.Find("startPoint").transform.rotation;

        Mobs = new List<MobController>();
        var mobsObj = GameObject.Find("mobs");
        if (mobsObj != null)
        {
            foreach (Transform m in mobsObj.transform)
            {
                // Converts a world position to a maze cell index for cells two units wide. For
                // example, x = 5 gives 5/2 - 0.5 = 2, so the mob goes in column 2.
                var x = Mathf.RoundToInt(m.position.x / 2 - 0.5f);
                var y = Mathf.RoundToInt(m.position.z / 2 - 0.5f);
                MobController mob = MobController.Init(maze.Cells[x, y], m.gameObject);
                Mobs.Add(mob);
            }
        }

        var mObjsObj = GameObject.Find("movingObjects");
        if (mObjsObj != null)
        {
            foreach (Transform m in mObjsObj.transform)
            {
                var x = Mathf.RoundToInt(m.position.x / 2 - 0.5f);
                var y = Mathf.RoundToInt(m.position.z / 2 - 0.5f);
                ObjectController mObject = ObjectController.Init(maze.Cells[x, y], m.gameObject);
            }
        }

        StartCoroutine(TicTac());

        // A maze whose start is its end counts as won as soon as it loads.
        if (maze.StartPoint == maze.EndPoint)
        {
            GameGUI.inst.GameStatus = GameStatusEnum.Win;
        }


        // Sets the shake start far in the past so the camera does not shake when the level starts.
        tremorTime = -999;

        LoadSceneManager.DoneLoading();

        if (DalriVex.Center.SGPromo.IsPromoReady)
        {
            DalriVex.Center.SGPromo.ShowPromo(null);
        }
    }

    void Update()
    {
        if (maze == null)
        {
            return;
        }

        // Shake strength falls linearly from 1 to 0 over one second. For example, 0.25 s after
        // ShakeCamera it is 0.75, giving up to ±0.0375 degrees about each axis per frame.
        var tremorStatus = 1 - (Time.timeSinceLevelLoad - tremorTime);
        if (tremorStatus > 0)
        {
            Camera.main.transform.RotateAround(Camera.mainCamera.transform.right, (Random.value - 0.5f) * 0.1f * tremorStatus);
            Camera.main.transform.RotateAround(Camera.mainCamera.transform.up, (Random.value - 0.5f) * 0.1f * tremorStatus);
        }
        // Eases the camera back toward its resting rotation every frame, undoing the shake.
        Camera.main.transform.localRotation = Quaternion.Lerp(Camera.main.transform.localRotation, Quaternion.identity, Time.deltaTime * 10);

        if (GameGUI.inst.Charge != null)
        {
            if (GameGUI.inst.Charge.Status == WeaponChargeStatusEnum.Ready)
            {
                // A charge that reaches Ready fires at the screen point one unit in front of the
                // camera, which is the view centre.
                GameGUI.inst.Charge.Release(Camera.main.WorldToScreenPoint(Camera.main.transform.position + Camera.main.transform.forward));
                GameGUI.inst.Charge = null;
            }
        }

        // Starts a new random ambient clip at volume 0.2 whenever the previous one has finished.
        if (!audio.isPlaying && worldOptions.AmbientSounds != null)
        {
            var sounds = new ListPlus<AudioClip>();
            sounds.AddValues(worldOptions.AmbientSounds);
            if (sounds.Count > 0)
            {
                audio.volume = 0.2f;
                audio.clip = sounds.GetRandomValue();
                audio.Play();
            }
        }
    }

    void OnDestroy()
    {
        this.endGame = true;
    }

    public void OnTouchDown(Vector2 pos)
    {
        var ray = Camera.main.ScreenPointToRay(pos);

        RaycastHit hit;
        // Every touch test uses a 3-unit reach. Movable objects take priority, then dropped items
        // hit under layer mask 2304.
        if (Physics.Raycast(ray, out hit, 3))
        {
            objectControllerToucheed = hit.collider.GetComponentInChildren<ObjectController>();
            if (objectControllerToucheed != null)
            {
                objectControllerToucheed.StartMove(pos);
                return;
            }
        }

        if (Physics.Raycast(ray, out hit, 3, 2304))
        {
            DroppedItem droppedItem = hit.collider.GetComponentInChildren<DroppedItem>();
            if (droppedItem != null)
            {
                droppedItem.Take();
                return;
            }
        }

        // A new charge starts only when none exists and the character is alive.
        if (GameGUI.inst.Charge == null && !CharacterManager.Current.IsDead)
        {
            GameGUI.inst.Charge = new WeaponChargeClass(pos);
        }
    }

    public void OnDrag(Vector2 pos)
    {
        if (GameGUI.inst.Charge != null)
        {
            GameGUI.inst.Charge.Drag(pos);
            return;
        }
    }

    void OnGUI()
    {
        
    }

    private bool IsRangeWeapon
    {
        get
        {
            ItemGear w = CharacterManager.Current.Inventory.GetWeapon();
            // Any equipped weapon whose stat is not Str counts as ranged.
            return w != null && w.Stat != StatsEnum.Str;
        }
    }

    public void OnTouchUp(Vector2 pos)
    {
        if (objectControllerToucheed != null)
        {
            objectControllerToucheed.EndMove(pos);
            objectControllerToucheed = null;
            return;
        }
        if (GameGUI.inst.Charge != null)
        {
            // A charge that has finished charging is always released. A still-charging charge is
            // released only when nothing usable is under the finger. Otherwise the tap uses the
            // object and the charge is discarded.
            if (GameGUI.inst.Charge.Status != WeaponChargeStatusEnum.Charging 
                || !this.ActivateObjects(pos))
            {
                GameGUI.inst.Charge.Release(pos);
                GameGUI.inst.Charge = null;
                return;
            }
        }

        // Called again in case the charge branch was skipped. The key check keeps objects already
        // queued from being added twice.
        this.ActivateObjects(pos);

        if (this.usesList != null)
        {
            foreach (var action in usesList.Values)
            {
                action();
            }
            // Each queued action runs once, and the queue is emptied so the next release starts
            // fresh.
            usesList.Clear();
        }
        GameGUI.inst.Charge = null;

    }

    private bool ActivateObjects(Vector2 pos)
    {
        if (this.usesList == null)
        {
            this.usesList = new Dictionary<GameObject, Action>();
        }
        var ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 3))
        {
            // If any InteractiveObject is hit, UsableObjectBehaviour components on the same
            // collider are not considered. The method returns true only when something was queued
            // or already present.
            var interactiveObjects = hit.collider.GetComponentsInChildren<InteractiveObject>();
            if (interactiveObjects.Length > 0)
            {
                foreach (var interactiveObject in interactiveObjects)
                {
                    var obj = interactiveObject;
                    if (!usesList.ContainsKey(obj.gameObject))
                    {
                        usesList.Add(obj.gameObject, () => obj.UseItem(true));
                    }
                }
                return true;
            }

            var usableObjects = hit.collider.GetComponentsInChildren<UsableObjectBehaviour>();
            if (usableObjects.Length > 0)
            {
                foreach (var ue in usableObjects)
                {
                    var obj = ue;
                    if (!usesList.ContainsKey(obj.gameObject))
                    {
                        usesList.Add(obj.gameObject, () => obj.UseItem());
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Drops the grabbed object and any queued uses, so a following OnTouchUp neither ends a move
    /// nor runs old actions.
    /// </summary>
    public void ClearActions()
    {
        this.objectControllerToucheed = null;
        if (this.usesList != null)
        {
            this.usesList.Clear();
        }
    }
}

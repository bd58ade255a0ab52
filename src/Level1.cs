/*
 * Scripts the first level as a tutorial. One long coroutine, started from Start, walks the player
 * through a dialogue, an item pickup, a door, a chest, equipping gear, hitting a dummy, the potion
 * steps and a trap. Each step sets GameGUI and player flags and highlights the objects involved.
 * It then waits in a helper coroutine until a condition holds or the player reaches a named stop
 * point. OnGUIControlled draws the animated finger hints for the attack help, running one hint
 * coroutine at a time.
 */
using System.Collections;
using UnityEngine;

public class Level1 : LevelClass
{
    /// <summary>
    /// Speakers of the opening dialogue; after it, Skeletons walks them toward MoveTarget and
    /// destroys them.
    /// </summary>
    public GameObject DialogObject1;
    public GameObject DialogObject2;

    public GameObject MoveTarget;

    private bool showHandEquipTorch;
    /// <summary>
    /// Set while Finger moves the hint; OnGUIControlled then draws the finger at fingerPos.
    /// </summary>
    private bool isFinger;
    /// <summary>
    /// Screen position of the hint finger, written by the finger coroutines and read by
    /// OnGUIControlled.
    /// </summary>
    private Vector2 fingerPos;
    private bool isShowTorchOnWall;
    private GameObject torchGO;

    /// <summary>
    /// Turns on the attack hints; once set, the hint drawn follows GameGUI.inst.help.
    /// </summary>
    private bool showAttackHelp;
    /// <summary>
    /// True while one hint coroutine runs. OnGUI is called several times a frame, and this flag
    /// stops each call from starting another coroutine.
    /// </summary>
    private bool isRunningAttackHelp;

    protected override void Start()
    {
        base.Start();

        StartCoroutine(GameScript());
    }

    public override void OnGUIControlled()
    {
        base.OnGUIControlled();

        var w = Screen.width * 0.2f;
        if (isFinger)
        {
            // The texture is w pixels square, with its corner 0.3 w up and to the left of
            // fingerPos.
            GUI.DrawTexture(new Rect(fingerPos.x - w * 0.3f, fingerPos.y - w * 0.3f, w, w), Loader.GetTexture("finger"));
        }

        if (showAttackHelp)
        {

            if (GameGUI.inst.help == HelpOptionsEnum.AttackTap)
            {
                GUI.Label(new Rect(fingerPos.x - w * 0.3f, fingerPos.y - w, w * 2f, w * 2f), L._("single_tap"));
                // The tap hint pulses, with its width swinging between 15% and 25% of screen width
                // about 0.8 times a second. On a 1000 pixel screen that is 150 to 250 pixels.
                w = Screen.width * (0.2f + Mathf.Sin(Time.timeSinceLevelLoad * 5f) * 0.05f);
                GUI.DrawTexture(new Rect(fingerPos.x - w * 0.3f, fingerPos.y - w * 0.3f, w, w), Loader.GetTexture("finger"));

                // When a coroutine ends the flag clears, so a new cycle starts on the next GUI
                // call while the same help is still active.
                if (!isRunningAttackHelp)
                {
                    StartCoroutine(FingerTap());
                }
            }

            if (GameGUI.inst.help == HelpOptionsEnum.AttackSwipe)
            {

                GUI.Label(new Rect(fingerPos.x - w * 0.3f, fingerPos.y - w, w * 2f, w * 2f), L._("swipe"));
                GUI.DrawTexture(new Rect(fingerPos.x - w * 0.3f, fingerPos.y - w * 0.3f, w, w), Loader.GetTexture("finger"));

                if (!isRunningAttackHelp)
                {
                    StartCoroutine(FingerSwipe());
                }
            }

            if (GameGUI.inst.help == HelpOptionsEnum.AttackCharge)
            {

                GUI.Label(new Rect(fingerPos.x - w * 0.3f, fingerPos.y - w, w * 2f, w * 2f), L._("hold"));
                GUI.DrawTexture(new Rect(fingerPos.x - w * 0.3f, fingerPos.y - w * 0.3f, w, w), Loader.GetTexture("finger"));

                if (!isRunningAttackHelp)
                {
                    StartCoroutine(FingerCharge());
                }
            }
        }
    }

    /// <summary>
    /// Moves fingerPos from pos1 to pos2 over two seconds of real time and shows the finger only
    /// meanwhile. Progress is clamped so the finger never passes pos2.
    /// </summary>
    private IEnumerator Finger(Vector2 pos1, Vector2 pos2)
    {
        isFinger = true;
        var duration = 2.0f;
        var starTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < (starTime + duration))
        {
            var progress = (Time.realtimeSinceStartup - starTime) / duration;
            fingerPos = Vector2.Lerp(pos1, pos2, Mathf.Clamp01(progress));
            yield return new WaitForSeconds(Time.deltaTime);
        }
        isFinger = false;
    }

    /// <summary>
    /// Holds the finger at the screen centre for two seconds, or less if the help option changes.
    /// </summary>
    private IEnumerator FingerTap()
    {
        isRunningAttackHelp = true;
        var duration = 2.0f;
        var starTime = Time.realtimeSinceStartup;
        fingerPos = GUIPlus.ScreenCenter;
        while (Time.realtimeSinceStartup < (starTime + duration) && GameGUI.inst.help == HelpOptionsEnum.AttackTap)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }
        isRunningAttackHelp = false;
    }

    /// <summary>
    /// Slides the finger from 30% of screen width left of centre to 30% right over two seconds; on
    /// a 1000 pixel screen x goes from 200 to 800. If the help changes it stops early, leaving
    /// fingerPos where it was.
    /// </summary>
    private IEnumerator FingerSwipe()
    {
        isRunningAttackHelp = true;
        var duration = 2.0f;
        var starTime = Time.realtimeSinceStartup;
        fingerPos = GUIPlus.ScreenCenter - Vector2.right * Screen.width * 0.3f;
        var startPos = fingerPos;
        var endPos = GUIPlus.ScreenCenter + Vector2.right * Screen.width * 0.3f;
        while (Time.realtimeSinceStartup < (starTime + duration) && GameGUI.inst.help == HelpOptionsEnum.AttackSwipe)
        {
            var progress = (Time.realtimeSinceStartup - starTime) / duration;
            fingerPos = Vector2.Lerp(startPos, endPos, progress);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        isRunningAttackHelp = false;
    }

    /// <summary>
    /// Holds the finger at the centre like FingerTap, but tied to the charge help.
    /// </summary>
    private IEnumerator FingerCharge()
    {
        isRunningAttackHelp = true;
        var duration = 2.0f;
        var starTime = Time.realtimeSinceStartup;
        fingerPos = GUIPlus.ScreenCenter;
        while (Time.realtimeSinceStartup < (starTime + duration) && GameGUI.inst.help == HelpOptionsEnum.AttackCharge)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }
        isRunningAttackHelp = false;
    }

    /// <summary>
    /// Shows a dialogue through the base class's dm and waits until it is tapped closed or five
    /// real seconds pass. dm is left set, so the next call replaces it, and GameScript clears it
    /// after the last line.
    /// </summary>
    private IEnumerator ActionCourutine(GameObject obj, string text)
    {
        var starTime = Time.realtimeSinceStartup;
        dm = new DialogMessage(obj, text);
        while (Time.realtimeSinceStartup < (starTime + 5.0f) && !dm.Close)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    private IEnumerator GameScript()
    {
        // Main buttons stay locked and the cinematic flag stays on through the opening dialogue.
        GameGUI.inst.LockMainButtons = true;
        GameGUI.inst.IsCinematic = true;

        yield return new WaitForSeconds(3.0f);
        // Each line waits for the previous one to close, so the three lines show in order.
        yield return StartCoroutine(ActionCourutine(DialogObject1, L._("level_0_text_1")));

        yield return StartCoroutine(ActionCourutine(DialogObject2, L._("level_0_text_2")));

        yield return StartCoroutine(ActionCourutine(DialogObject1, L._("level_0_text_3")));

        dm = null;

        // Not awaited, so the speakers walk off while the script carries on.
        StartCoroutine(Skeletons());

        GameGUI.inst.IsCinematic = false;

        // Adds the highlight material to three scene objects looked up by name.
        AddSelection(GameObject.Find("Seno11").renderer);

        AddSelection(GameObject.Find("WallCracked615").renderer);

        AddSelection(GameObject.Find("Pitcher5287").renderer);

        GameGUI.inst.help = HelpOptionsEnum.none;
        GameGUI.inst.IsShowFullInventory = false;
        GameBehaviour.inst.player.CanMove = true;
        var stopPoint = GameObject.Find("stopPlayer1").transform.position;
        // Waits until item 12 is in the inventory. If the player reaches stopPlayer1 first,
        // movement is frozen there, and rotation too once they face backward.
        yield return StartCoroutine(WaitForLook(Direction.Backward,
            stopPoint,
            () => !CharacterManager.Current.Inventory.IsHaveItem(12)));

        //wall
        stopPoint = GameObject.Find("stopPlayer2").transform.position;
        AddSelection(GameObject.Find("Hand212").transform.FindChild("base").renderer);
        var door = GameObject.Find("WallGrillDoor333").transform.GetComponent<DoorOpen>();
        yield return StartCoroutine(WaitForLook(Direction.Backward,
            stopPoint,
            () => door.Status != ObjectActionEnum.Open));

        // Once the door is open, its highlight is removed and the Hand212 collider is disabled.
        RemoveSelection(GameObject.Find("Hand212").transform.FindChild("base").renderer);
        GameObject.Find("Hand212").collider.enabled = false;

        //chest
        var chest = GameObject.Find("ChestStoneCustomContainer").transform.GetComponent<CustomContainer>();
        stopPoint = GameObject.Find("stopPlayer3").transform.position;
        // Every renderer under the chest is highlighted, and all of them are unhighlighted once it
        // opens.
        foreach (var rend in chest.GetComponentsInChildren<Renderer>())
        {
            AddSelection(rend);
        }
        yield return StartCoroutine(WaitForLook(Direction.Right,
            stopPoint,
            () => chest.Status != ObjectActionEnum.Open));
        foreach (var rend in chest.GetComponentsInChildren<Renderer>())
        {
            RemoveSelection(rend);
        }

        // The player is frozen for five seconds before the inventory opens for the equip steps.
        GameBehaviour.inst.player.CanRotate = false;
        GameBehaviour.inst.player.CanMove = false;

        yield return new WaitForSeconds(5.0f);

        GameGUI.inst.IsShowFullInventory = true;
        GameGUI.inst.StopTime(false);
        //"put on helm"
        GameGUI.inst.help = HelpOptionsEnum.EquipHelm;
        // Each equip step waits until the matching equipment slot holds an item, in the order
        // helm, armour, boots.
        yield return StartCoroutine(WaitFor(() => CharacterManager.Current.Inventory.equip[InventorySlot.Helm].Item == null));

        //"put on armor"
        GameGUI.inst.help = HelpOptionsEnum.EquipArmor;
        yield return StartCoroutine(WaitFor(() => CharacterManager.Current.Inventory.equip[InventorySlot.Armor].Item == null));

        //"put on boots"
        GameGUI.inst.help = HelpOptionsEnum.EquipBoots;
        yield return StartCoroutine(WaitFor(() => CharacterManager.Current.Inventory.equip[InventorySlot.Shoes].Item == null));

        //go forward
        GameGUI.inst.help = HelpOptionsEnum.none;
        GameBehaviour.inst.player.CanRotate = true;
        GameBehaviour.inst.player.CanMove = true;
        GameGUI.inst.IsShowFullInventory = false;


        stopPoint = GameObject.Find("stopPlayer4").transform.position;
        // Without a condition, WaitForLook returns once the player stands within one unit of
        // stopPlayer4 facing backward.
        yield return StartCoroutine(WaitForLook(Direction.Backward,
            stopPoint));

        GameGUI.inst.help = HelpOptionsEnum.AttackTap;
        showAttackHelp = true;
        // The attack hints run until GameGUI.inst.help is reset to none, and the same stop point
        // keeps the player in place meanwhile.
        yield return StartCoroutine(WaitForLook(Direction.Backward,
            stopPoint,
            () => !(GameGUI.inst.help == HelpOptionsEnum.none)));

        yield return new WaitForSeconds(2f);

        GameGUI.inst.IsShowFullInventory = true;
        GameGUI.inst.StopTime(false);
        //"equip weapon"
        GameGUI.inst.help = HelpOptionsEnum.EquipWeapon;
        // Waits until a weapon is equipped.
        yield return StartCoroutine(WaitFor(() => CharacterManager.Current.Inventory.GetWeapon() == null));
        GameGUI.inst.IsShowFullInventory = false;
        GameGUI.inst.help = HelpOptionsEnum.none;
        GameGUI.inst.IsShowInfo = true;
        GameGUI.inst.IsShowStatHelp = true;
        yield return new WaitForSeconds(3.0f);

        var dummyObj = GameObject.Find("dummy");
        var dummy = dummyObj.GetComponent<DummyScript>();
        // Waits until the dummy's health is at most half its maximum, e.g. 50 of 100 ends the
        // wait. The dummy then strikes back for 50 damage.
        yield return StartCoroutine(WaitFor(() => dummy.Health > dummy.MaxHealth * 0.5f));

        dummy.Damage = 50f;
        dummy.Attack();
        yield return new WaitForSeconds(2f);

        GameGUI.inst.IsShowFullInventory = true;
        GameGUI.inst.StopTime(false);
        //"take the potion"
        GameGUI.inst.help = HelpOptionsEnum.PotionEquip;
        // Potion steps: first wait until item 1001 is in hand, then freeze the player and wait
        // until it has left the hand.
        yield return StartCoroutine(WaitFor(() => !CharacterManager.Current.Inventory.IsItemInHand(1001)));


        GameBehaviour.inst.player.CanRotate = false;
        GameBehaviour.inst.player.CanMove = false;

        //"drink it"
        GameGUI.inst.help = HelpOptionsEnum.PotionUse;
        GameGUI.inst.IsShowFullInventory = false;
        yield return StartCoroutine(WaitFor(() => CharacterManager.Current.Inventory.IsItemInHand(1001)));

        //"go forward"
        GameGUI.inst.LockMainButtons = false;
        GameBehaviour.inst.player.CanRotate = true;
        GameBehaviour.inst.player.CanMove = true;
        GameGUI.inst.help = HelpOptionsEnum.none;

        stopPoint = GameObject.Find("stopPlayer5").transform.position;
        yield return StartCoroutine(WaitForLook(Direction.Forward,
            stopPoint));

        // Buttons and player movement are locked while the trap step runs.
        GameGUI.inst.LockMainButtons = true;
        GameGUI.inst.IsCinematic = false;

        GameBehaviour.inst.player.CanRotate = false;
        GameBehaviour.inst.player.CanMove = false;

        //trap
        var trap = GameObject.Find("TrapPlate16").transform.GetComponent<TimedPanel>();
        foreach (var rend in trap.GetComponentsInChildren<Renderer>())
        {
            AddSelection(rend);
        }
        // Waits until the trap plate reports Close.
        yield return StartCoroutine(WaitFor(() => trap.Status == ObjectActionEnum.Close));
        foreach (var rend in trap.GetComponentsInChildren<Renderer>())
        {
            RemoveSelection(rend);
        }

        stopPoint = GameObject.Find("stopPlayer6").transform.position;

        yield return new WaitForSeconds(2.0f);

        GameBehaviour.inst.player.CanMove = true;
        GameGUI.inst.IsCinematic = false;

        // Pushes the player forward every frame until they are within one unit of stopPlayer6. The
        // distance is checked before the action, so MovePlayer also runs on the last pass.
        yield return StartCoroutine(WaitForWithAction(stopPoint,
            () =>
            {
                PlayerController.inst.MovePlayer(true);
            }));

        // Controls are handed back once the player has been walked to the stop point.
        GameGUI.inst.LockMainButtons = false;
        GameBehaviour.inst.player.CanRotate = true;
    }

    /// <summary>
    /// For five real seconds, moves both speakers toward MoveTarget each frame, then destroys them.
    /// The yield comes first, so the first move happens one frame after the start.
    /// </summary>
    private IEnumerator Skeletons()
    {
        var starTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < starTime + 5)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            Move(DialogObject1, MoveTarget.transform.localPosition);
            Move(DialogObject2, MoveTarget.transform.localPosition);
        }

        Destroy(DialogObject1);
        Destroy(DialogObject2);
    }

    private IEnumerator WaitForWithAction(Vector3 stopPoint, System.Action action)
    {
        var wait = true;
        while (wait)
        {
            if (Vector3.Distance(GameBehaviour.inst.player.CurrentPoint.WorldPosition, stopPoint) < 1.0f)
            {
                wait = false;
            }
            action();
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    /// <summary>
    /// Loops until the player is within one unit of stopPoint and facing dir. While near but turned
    /// away, movement is blocked so only turning is possible. Movement and rotation are both
    /// enabled on exit.
    /// </summary>
    private IEnumerator WaitForLook(Direction dir, Vector3 stopPoint)
    {
        var wait = true;
        while (wait)
        {
            if (Vector3.Distance(GameBehaviour.inst.player.CurrentPoint.WorldPosition, stopPoint) < 1.0f)
            {
                GameBehaviour.inst.player.CanMove = false;
                if (GameBehaviour.inst.player.currentDirection == dir)
                {
                    wait = false;
                }
            }
            yield return new WaitForSeconds(Time.deltaTime);
        }
        GameBehaviour.inst.player.CanRotate = true;
        GameBehaviour.inst.player.CanMove = true;
    }

    /// <summary>
    /// Loops while func returns true. Near stopPoint movement is blocked, and rotation too once the
    /// player faces dir, so the player waits there looking the right way. func is checked before
    /// the first frame, so a condition that is already false returns at once and still re-enables
    /// movement and rotation.
    /// </summary>
    private IEnumerator WaitForLook(Direction dir, Vector3 stopPoint, System.Func<bool> func)
    {
        while (func())
        {
            if (Vector3.Distance(GameBehaviour.inst.player.CurrentPoint.WorldPosition, stopPoint) < 1.0f)
            {
                GameBehaviour.inst.player.CanMove = false;
                if (GameBehaviour.inst.player.currentDirection == dir)
                {
                    GameBehaviour.inst.player.CanRotate = false;
                }
            }
            yield return new WaitForSeconds(Time.deltaTime);
        }
        GameBehaviour.inst.player.CanRotate = true;
        GameBehaviour.inst.player.CanMove = true;
    }

    private IEnumerator WaitFor(System.Func<bool> func)
    {
        while (func())
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    private void AddSelection(Renderer rend)
    {
        // Keeps the renderer's first material and adds the selection material after it; any
        // further materials the renderer had are dropped.
        rend.sharedMaterials = new Material[2] { rend.sharedMaterial, Resources.Load("Models/Effects/SelectObjectMaterial") as Material };
    }

    private void RemoveSelection(Renderer rend)
    {
        // Leaves only the first material, which removes the highlight and any other extra
        // materials.
        rend.sharedMaterials = new Material[1] { rend.sharedMaterial };
    }

    private void Move(GameObject obj, Vector3 desiredPosition)
    {
        // Turns the object toward its target by a fraction of deltaTime × 20 each frame,
        // renormalising the blended direction.
        obj.transform.forward = Vector3.Lerp(obj.transform.forward, (desiredPosition - obj.transform.localPosition).normalized, Time.deltaTime * 20f).normalized;
        // Covers 0.2 × deltaTime of the remaining way each frame, about 0.33% at 60 fps, so the
        // approach slows as it nears the target.
        var newPos = Vector3.Slerp(obj.transform.localPosition, desiredPosition, Time.deltaTime * 0.2f);
        var speed = Vector3.Distance(obj.transform.localPosition, newPos) / Time.deltaTime;
        // Speed is distance per second. A zero deltaTime, or a crawl under 0.1, counts as standing
        // still, so the run animation stops.
        if (Time.deltaTime == 0 || speed < 0.1f)
        {
            speed = 0;
        }
        obj.transform.localPosition = newPos;
        if (speed == 0)
        {
            obj.animation.Stop("run");
        }
        else
        {
            // Otherwise the run animation is blended in, with speed as its target weight.
            obj.animation.Blend("run", speed);
        }
    }
}

/*
 * Integration tests for world objects (chests, mobs, levers, plates, doors, traps, the alchemist
 * table, a pushable box and ground drops). Each test builds a 3x3 level through Room, adds its
 * objects before Play and then drives the game with Run.Do scripts of touches, keys, clicks, drags
 * and waits. Room holds the GameRun, which each test disposes through its using block, and the
 * level GameObject, which Play registers as the resource for the hero's current progress level
 * before it loads the game scene. Reload goes through the pause menu's save, so the tests can
 * check which object states persist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A 3x3 open room as the hero's level prefab: a test adds the objects it needs, then plays it
// with a new hero in slot 0. What the room built is the prefab: Find gives the live objects.
public sealed class Room
{
    /// <summary>
    /// Restarted first in the constructor, before the level or hero is built, and disposed by each
    /// test's using block.
    /// </summary>
    public readonly GameRun Run = new GameRun();
    public readonly GameObject Level;

    public Room()
    {
        Run.Restart();
        Level = new GameObject("level");
        var options = Level.AddComponent<WorldOptions>();
        options.Size = 3;
        options.Cells = new MazeCell[9];
        foreach (var cell in OpenCells(3))
        {
            // Flattened by X then Y, so cell (1, 2) goes to index 1 * 3 + 2 = 5 and all nine slots
            // of the 3x3 grid are filled.
            options.Cells[cell.X * 3 + cell.Y] = cell;
        }
        Level.AddComponent<WorldBehaviour>();
        Mark(null, "startPoint", 1, 0);
        Mark(null, "endPoint", 2, 2);
        // Slot 0 is the slot that Play selects through CurrentCharacterId.
        CharacterManager.CreateNew(0, "Hero", 0);
    }

    public static MazeCell[,] OpenCells(int size)
    {
        // The generated cells are used only for their coordinates, since the loop below overwrites
        // every wall.
        var cells = new Maze(size, 0).Cells;
        foreach (var cell in cells)
        {
            // Wall i is open only when a neighbour exists on that side, so inner walls are open
            // and the border is closed; corner (0, 0) of a size 3 grid gets open, open, closed,
            // closed.
            var open = new[] { cell.Y < size - 1, cell.X < size - 1, cell.Y > 0, cell.X > 0 };
            for (int i = 0; i < 4; i++)
            {
                cell.Walls[i] = open[i] ? WallStatuEnum.Open : WallStatuEnum.Close;
            }
        }
        return cells;
    }

    // A child of the room (or of parent) standing on cell x, y; At gives it a unit box collider.
    public GameObject Mark(GameObject parent, string name, int x, int y)
    {
        var go = new GameObject(name);
        // A null parent puts the object directly under the level root.
        go.transform.parent = (parent == null ? Level : parent).transform;
        go.transform.position = new MazeCell(x, y).WorldPosition;
        return go;
    }

    public GameObject At(GameObject parent, string name, int x, int y)
    {
        var go = Mark(parent, name, x, y);
        go.AddComponent<BoxCollider>();
        return go;
    }

    // Enters the level as the main menu does.
    public void Play()
    {
        // The key is built from the hero's ProgressLevel, so this room is what the scene load
        // picks up for that hero's level.
        Resources.Register("Levels/level_prefab_" + Hero.ProgressLevel, Level);
        GameInfo.SetMission();
        CharacterManager.CurrentCharacterId = 0;
        LoadSceneManager.LoadScene("game");
        // Gives the loaded scene a second of run time before the test looks up objects.
        Run.Do("wait 1");
    }

    // Leaves by the pause window's main menu button, which saves the level, and enters again.
    public void Reload()
    {
        Run.Do("key Escape", "click Main menu");
        Play();
    }

    public static T Find<T>(string name) where T : Component
    {
        // GameObject.Find sees only active objects, and the call throws if no object has that
        // name; a missing component yields null, which the mob test checks.
        return GameObject.Find(name).GetComponent<T>();
    }

    public DoorOpen Door(string name, int x, int y, params string[] activators)
    {
        var door = At(null, name, x, y).AddComponent<DoorOpen>();
        Clips(door.gameObject, "opening", "closing");
        // Each activator name becomes one condition that requires that object to report Open.
        door.ActivationConditions = Array.ConvertAll(activators, a => new ActivationCondition { Activator = a, StatusToOpen = ObjectActionEnum.Open });
        return door;
    }

    public static Animation Clips(GameObject go, params string[] names)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var name in names)
        {
            // Empty clips are enough for the tests to look up animation[name] and check whether it
            // is enabled.
            animation.AddClip(new AnimationClip(), name);
        }
        return animation;
    }

    public static int Dropped(int stuffId)
    {
        // Counts only drops under the world instance with that StuffId, and returns 0 when there
        // are none.
        return Array.FindAll(WorldBehaviour.instance.GetComponentsInChildren<DroppedItem>(), d => d.item.StuffId == stuffId).Length;
    }

    public CharacterClass Hero
    {
        get { return CharacterManager.Current; }
    }
}

public class WorldObjectTests
{
    /// <summary>
    /// The chest sits on cell (1, 1) and starts Broken. UseItemOnUse is the id of the key item it
    /// needs, and fixedItems are the ids it drops.
    /// </summary>
    static Container Chest(Room room, int key, params int[] fixedItems)
    {
        var chest = room.At(null, "chest", 1, 1).AddComponent<Container>();
        chest.Status = ObjectActionEnum.Broken;
        chest.UseItemOnUse = key;
        chest.FixedItems = fixedItems;
        return chest;
    }

    [Fact]
    public void LockedChestSpendsAKeyDropsItsItemsAndStaysBrokenAfterReload()
    {
        var room = new Room();
        using (room.Run)
        {
            var broken = new GameObject("broken");
            new GameObject("dust").AddComponent<ParticleSystem>().transform.parent = broken.transform;
            // The test registers the broken prefab with a particle child so that it can check,
            // after the reload, that the effect is not rebuilt.
            Resources.Register("broken", broken);
            Chest(room, 6, 7).DestroyedObjectPrefab = broken;
            room.Play();
            room.Hero.UnusedItems.Add(new ItemSupplies { StuffId = 6 });

            room.Run.Do("touch 360 700", "wait 0.5", "key UpArrow", "wait 4");
            Assert.Empty(room.Hero.UnusedItems);
            Assert.True(room.Hero.Inventory.IsHaveItem(7));
            // Keys[0] maps a key id to a count, and the expected 1 marks key 7 as found in this
            // world.
            Assert.Equal(1, room.Hero.Keys[0][7]);

            room.Reload();
            var chest = GameObject.Find("chest");
            // After the reload the object keeps its name but is expected to have no Container,
            // only an InteractiveObject that is already Open.
            Assert.Null(chest.GetComponent<Container>());
            Assert.Null(chest.GetComponentInChildren<ParticleSystem>());
            Assert.Equal(ObjectActionEnum.Open, chest.GetComponent<InteractiveObject>().Status);
        }
    }

    [Fact]
    public void ChestKeysAndFixedItemsFollowTheirRules()
    {
        var room = new Room();
        using (room.Run)
        {
            Room.Clips(Chest(room, 6, 7, 101).gameObject, "bad_attempt", "opening");
            room.Play();
            var chest = Room.Find<Container>("chest");
            var animation = chest.animation;

            // No key: the bad attempt, and the shop on the iron key's row.
            chest.UseItem(true);
            Assert.True(animation["bad_attempt"].enabled);
            Assert.Equal(ObjectActionEnum.Broken, chest.Status);
            room.Run.Do("wait 0.1");
            var screen = room.Run.Screen;
            // The highlight texture must appear in the screen text between the iron and silver key
            // labels, that is, on the iron key's row.
            int highlight = screen.IndexOf("texture=pixel_w");
            Assert.InRange(highlight, screen.IndexOf("Iron key"), screen.IndexOf("Silver key"));
            // The two Back clicks leave the screens opened by the failed attempt before the next
            // step.
            room.Run.Do("click Back", "click Back");

            // A key in the bag and one in the stash: one is spent. The world's one key 7 was
            // already found, so only the other fixed item drops.
            room.Hero.UnusedItems.Add(new ItemSupplies { StuffId = 6 });
            Database.PremiumKey(6);
            // Key 7 already counts 1, so the chest's fixed item 7 is expected not to drop.
            room.Hero.Keys[0] = new Dictionary<int, int> { { 6, 0 }, { 7, 1 }, { 8, 0 }, { 9, 0 } };
            chest.UseItem(true);
            Assert.Equal(ObjectActionEnum.Open, chest.Status);
            // Of the two key 6 copies, one is expected to remain after the chest opens.
            Assert.True(room.Hero.Inventory.IsHaveItem(6));
            Assert.Equal(0, Room.Dropped(7));
            Assert.Equal(1, Room.Dropped(101));
            Assert.True(animation["opening"].enabled);
            // The opened chest is expected to stop blocking, so its collider is off.
            Assert.False(chest.collider.enabled);
        }
    }

    [Fact]
    public void MobsWithAKeyDieOnceBeforeAnyChestIsOpenedAndTheKeyDropsOncePerWorld()
    {
        var room = new Room();
        using (room.Run)
        {
            // The chest makes the world's one key 9.
            Chest(room, 6, 9);
            var mobs = room.Mark(null, "mobs", 0, 0);
            // With a step of 2 this builds mob0 at cell (0, 1) and mob2 at cell (2, 1).
            for (int x = 0; x < 3; x += 2)
            {
                var mob = room.At(mobs, "mob" + x, x, 1);
                Room.Clips(mob, "attack", "gothit", "run", "idle", "die");
                var mobClass = mob.AddComponent<MobClass>();
                mobClass.Health = mobClass.MaxHealth = 10;
                mobClass.Exp = 30;
                // Both mobs carry key 9, but the assertions below expect only one copy on the
                // ground.
                mobClass.FixedItems = new[] { 9 };
            }
            room.Play();
            float exp = room.Hero.Exp;
            // A second hit in the frame of the kill finds the mob dead.
            var first = Room.Find<MobClass>("mob0");
            first.TakeDamage(10, Vector2.zero);
            // The second 10-point hit lands in the same frame as the kill, and the experience
            // check expects it to award nothing: 2 mobs × 30 = 60.
            first.TakeDamage(10, Vector2.zero);
            Room.Find<MobClass>("mob2").TakeDamage(10, Vector2.zero);
            room.Run.Do("wait 3");
            Assert.Null(Room.Find<MobClass>("mob0"));
            Assert.Null(Room.Find<MobClass>("mob2"));
            Assert.Equal(1, Room.Dropped(9));
            Assert.Equal(exp + 60, room.Hero.Exp);
        }
    }

    [Fact]
    public void StarterChestOffersTheFreeKeyAndDropsTheSetForThePortrait()
    {
        var room = new Room();
        using (room.Run)
        {
            // The icon value picks the portrait whose drop set is asserted at the end.
            room.Hero.Icon = 4;
            var chest = room.At(null, "chest", 1, 1).AddComponent<CustomContainer>();
            chest.Status = ObjectActionEnum.Broken;
            chest.KeyId = 9;
            room.Play();

            // Backing out of the free key leaves the shop as it was; the chest offers it again.
            room.Run.Do("touch 360 700", "wait 0.5", "click Back", "wait 0.3", "click buttonShop", "wait 0.3");
            Assert.Contains("shopStats", room.Run.Screen);
            // The second touch of the chest, followed by a click on the key label, is expected to
            // give key 9.
            room.Run.Do("click Back", "wait 0.3", "touch 360 700", "wait 0.5", "click Stone key", "wait 0.5");
            Assert.True(room.Hero.Inventory.IsHaveItem(9));
            room.Run.Do("touch 360 700", "wait 0.5");
            // Touching the chest again with the key is expected to spend it.
            Assert.False(room.Hero.Inventory.IsHaveItem(9));
            var set = new List<string>();
            foreach (var drop in WorldBehaviour.instance.GetComponentsInChildren<DroppedItem>())
            {
                var gear = drop.item as ItemGear;
                // Gear is written as slot and stat and anything else as a potion bonus; a drop of
                // any other item type would throw on the cast.
                set.Add(gear != null ? gear.SlotType + " " + gear.Stat : ((ItemPotions)drop.item).Bonuse.ToString());
            }
            set.Sort();
            // The list is sorted first, so the comparison does not depend on the order in which
            // the children are enumerated.
            Assert.Equal("0 Agi, 0 Int, 0 Str, 2 Agi, 3 Agi, 4 Agi, Health", string.Join(", ", set));
        }
    }

    static ControlledByPlayer Lever(Room room, string name, int x, int y, InterfaceTypeEnum type, GameObject target, float delay)
    {
        var lever = room.At(null, name, x, y).AddComponent<ControlledByPlayer>();
        lever.InterfaceType = type;
        lever.Status = ObjectActionEnum.Close;
        // Opening the switch opens the target and closing it closes the target, each after the
        // same delay.
        lever.ActionsOnOpen = new[] { new ObjectActionClass { Target = target, Action = ObjectActionEnum.Open, Delay = delay } };
        lever.ActionsOnClose = new[] { new ObjectActionClass { Target = target, Action = ObjectActionEnum.Close, Delay = delay } };
        return lever;
    }

    [Fact]
    public void LeverTakesItsHandleAndThePlateOpensTheDoorAfterItsDelay()
    {
        var room = new Room();
        using (room.Run)
        {
            var door = room.Door("door", 1, 2, "lever", "plate");
            var lever = Lever(room, "lever", 0, 0, InterfaceTypeEnum.InterfaceOnly, door.gameObject, 0);
            lever.Status = ObjectActionEnum.Broken;
            lever.UseItemOnUse = 12;
            lever.BadAttemptMessage = "lever_handle";
            // The plate's position is overwritten after At, so it no longer stands on cell (1, 1).
            Lever(room, "plate", 1, 1, InterfaceTypeEnum.StepOnly, door.gameObject, 1).transform.position = new Vector3(3, 0, 3);
            room.Play();
            door = Room.Find<DoorOpen>("door");
            lever = Room.Find<ControlledByPlayer>("lever");

            room.Run.Do("key LeftArrow", "wait 1", "touch 360 700", "wait 0.1");
            // Without item 12 the lever's bad attempt is expected to show the handle's name on
            // screen.
            Assert.Contains("\"Lever Handle\"", room.Run.Screen);
            Database.PremiumKey(12);
            room.Run.Do("click Close", "wait 1", "touch 360 700", "wait 1.1", "touch 360 700", "wait 0.1");
            Assert.Equal(ObjectActionEnum.Open, lever.Status);
            Assert.False(room.Hero.Inventory.IsHaveItem(12));
            // The lever is Open but the door stays Closed because its second activator, the plate,
            // is still Closed.
            Assert.Equal(ObjectActionEnum.Close, door.Status);

            room.Run.Do("key RightArrow", "wait 1", "key UpArrow", "wait 0.8");
            // At 0.8 s the plate's 1 s delay has not run out; by 1.2 s it has, so the door opens.
            Assert.Equal(ObjectActionEnum.Close, door.Status);
            room.Run.Do("wait 0.4");
            Assert.Equal(ObjectActionEnum.Open, door.Status);
            room.Run.Do("wait 1");
            // The collider is checked a further second later, after the door's opening has had
            // time to finish.
            Assert.False(door.collider.enabled);
        }
    }

    [Fact]
    public void SwitchesKeepToTheirInterfaceAndGuardAndDoorsCloseWhenAConditionFails()
    {
        var room = new Room();
        using (room.Run)
        {
            var door = room.Door("door", 1, 2, "lever", "plate");
            Lever(room, "lever", 0, 0, InterfaceTypeEnum.InterfaceOnly, door.gameObject, 0);
            Lever(room, "plate", 2, 0, InterfaceTypeEnum.StepOnly, door.gameObject, 0);
            room.Play();
            door = Room.Find<DoorOpen>("door");
            var lever = Room.Find<ControlledByPlayer>("lever");
            var plate = Room.Find<ControlledByPlayer>("plate");

            lever.UseItem(false);
            // The lever is InterfaceOnly and the plate is StepOnly, so each call comes through the
            // wrong channel and neither switch is expected to change.
            plate.UseItem(true);
            room.Run.Do("wait 1.1");
            Assert.Equal(ObjectActionEnum.Close, lever.Status);
            Assert.Equal(ObjectActionEnum.Close, plate.Status);

            lever.UseItem(true);
            plate.UseItem(false);
            // The second step in the same frame is expected to be ignored; the door's Open status
            // below depends on it.
            plate.UseItem(false);
            room.Run.Do("wait 1.1");
            Assert.Equal(ObjectActionEnum.Open, door.Status);
            Assert.False(door.collider.enabled);

            // This step comes after the 1.1 s wait, so it closes the plate, and with one condition
            // failing the door closes and blocks again.
            plate.UseItem(false);
            room.Run.Do("wait 1.1");
            Assert.Equal(ObjectActionEnum.Close, door.Status);
            Assert.True(door.collider.enabled);
        }
    }

    [Fact]
    public void TrapsHurtAMobUnderThemElseThePlayerNearThem()
    {
        var room = new Room();
        using (room.Run)
        {
            var trap = room.At(null, "trap", 1, 0).AddComponent<ActionTrap>();
            trap.Damage = 10;
            trap.OpenSound = trap.CloseSound = new AudioClip();
            // Only an Open from an object named plate is expected to fire the trap, so the lever
            // action below does nothing.
            trap.Condition = new ActivationCondition { Activator = "plate" };
            var axe = room.At(null, "axe", 1, 0).AddComponent<AxeTrapScript>();
            axe.Damage = 10;
            axe.AnimationForward = "swing";
            axe.Delay = 3;
            Room.Clips(axe.gameObject, "swing").GetClip("swing").length = 2;
            var mob = room.At(null, "mob", 1, 0);
            mob.layer = 9;
            mob.AddComponent<DummyScript>().Health = 100;
            room.Play();
            trap = Room.Find<ActionTrap>("trap");
            var dummy = Room.Find<DummyScript>("mob");
            float health = room.Hero.Health;

            trap.Action(new ActionData(new GameObject("lever"), ObjectActionEnum.Open));
            trap.Action(new ActionData(new GameObject("plate"), ObjectActionEnum.Open));
            room.Run.Do("wait 1.1");
            Assert.Equal(90, dummy.Health);
            room.Run.Do("wait 2.9");
            // The second 10 points come from the axe after its 3 s delay, while the mob standing
            // under the traps keeps the hero unharmed.
            Assert.Equal(80, dummy.Health);
            Assert.Equal(health, room.Hero.Health);

            UnityEngine.Object.Destroy(dummy.gameObject);
            room.Run.Do("wait 1.1");
            trap.Action(new ActionData(new GameObject("plate"), ObjectActionEnum.Open));
            room.Run.Do("wait 1.1");
            // With no mob under the traps the hero is expected to take about 20 points, with a
            // margin of 1 either way.
            Assert.InRange(room.Hero.Health, health - 21, health - 19);
        }
    }

    static GameObject Table(Room room)
    {
        var table = room.At(null, "table", 1, 1);
        for (int i = 1; i < 8; i++)
        {
            // The seven stages start inactive, so GameObject.Find only sees the ones that the
            // placed ingredients have switched on.
            room.Mark(table, "alchimest_" + i, 1, 1).SetActive(false);
        }
        table.AddComponent<AlchemistTable>().ObjectToRemove = room.At(null, "wall", 0, 2);
        return table;
    }

    [Fact]
    public void AlchemistTableTakesTheIngredientsInOrderAndRemovesItsWall()
    {
        var room = new Room();
        using (room.Run)
        {
            Table(room);
            room.Play();
            for (int id = 101; id < 108; id++)
            {
                Database.PremiumKey(id);
            }
            // The ingredients are clicked in id order 101 to 107, one for each stage.
            room.Run.Do("touch 360 700", "wait 0.1", "click 101", "click 102", "click 103", "click 104", "click 105", "click 106", "click 107", "wait 0.1");
            Assert.Null(GameObject.Find("wall"));
            Assert.Equal(7, Room.Find<AlchemistTable>("table").progress);
            Assert.False(room.Hero.Inventory.IsHaveItem(107));
            Assert.DoesNotContain("texture=101", room.Run.Screen);
        }
    }

    [Fact]
    public void AlchemistProgressIsSavedAndAWrongIngredientDropsBackThePlacedOnes()
    {
        var room = new Room();
        using (room.Run)
        {
            Table(room);
            room.Play();
            Database.PremiumKey(101);
            Database.PremiumKey(102);
            Database.PremiumKey(104);
            room.Run.Do("touch 360 700", "wait 0.1", "click 101", "click 102");
            room.Reload();
            var table = Room.Find<AlchemistTable>("table");
            Assert.Equal(2, table.progress);
            Assert.NotNull(GameObject.Find("table/alchimest_2"));
            // Progress 2 persisted through the save, so stage 2 is active and stage 3 is not.
            Assert.Null(GameObject.Find("table/alchimest_3"));

            room.Run.Do("touch 360 700", "wait 0.1", "click 104", "wait 0.1");
            // The out-of-order ingredient resets progress, drops back the placed 101 and 102, and
            // is not itself consumed.
            Assert.Equal(0, table.progress);
            Assert.Null(GameObject.Find("table/alchimest_1"));
            Assert.Equal(1, Room.Dropped(101));
            Assert.Equal(1, Room.Dropped(102));
            Assert.True(room.Hero.Inventory.IsHaveItem(104));
            Assert.NotNull(GameObject.Find("wall"));
        }
    }

    [Fact]
    public void ADragPushesABoxOneCellAndItsCellIsKept()
    {
        var room = new Room();
        using (room.Run)
        {
            // The box is parented under movingObjects, and the tests expect that parent to make it
            // pushable.
            room.At(room.Mark(null, "movingObjects", 0, 0), "box", 1, 1);
            room.Play();
            room.Run.Do("drag 360 600 360 900", "wait 1.5");
            Assert.Equal(new Vector3(3, 0.8f, 5), GameObject.Find("box").transform.position);
            room.Run.Do("drag 360 600 360 900", "wait 1.5");
            // The second drag is expected to move the box on by one cell rather than leave it in
            // place.
            Assert.Equal(2, Room.Find<ObjectController>("box").currentPoint.Y);

            room.Reload();
            // The position after the reload matches the first push, not the cell recorded after
            // the second.
            Assert.Equal(new Vector3(3, 0.8f, 5), GameObject.Find("box").transform.position);
        }
    }

    [Fact]
    public void DropsAndOrbsAreTakenByATapOrWhenNearAndAFullBagSaysSoOnce()
    {
        var room = new Room();
        using (room.Run)
        {
            room.Play();
            var exp = room.Hero.Exp;
            ExpOrb.Init(50).transform.position = new Vector3(3, 0.8f, 3);
            Database.DropItemById(9, new MazeCell(1, 0).WorldPosition);
            Database.DropItemById(8, new MazeCell(1, 1).WorldPosition);
            // A drop out of the hero's reach hovers where it landed.
            var far = DroppedItem.Init(Database.GetUsableItem(new CustomVector(1, 1), BonuseType.Health), new MazeCell(1, 2).WorldPosition, Vector3.right);
            // The tap picks up item 8 at once, while item 9 is still expected on the ground until
            // the wait lets it be collected nearby.
            room.Run.Do("wait 1.5", "touch 360 500", "wait 0.1");
            Assert.True(room.Hero.Inventory.IsHaveItem(8));
            Assert.Equal(1, Room.Dropped(9));
            room.Run.Do("wait 2");
            // The far drop, launched along +X, is expected to settle at x = 4 within two decimal
            // places.
            Assert.Equal(4f, far.transform.position.x, 2);
            Assert.Equal(exp + 50, room.Hero.Exp);
            Assert.True(room.Hero.Inventory.IsHaveItem(9));

            for (int i = 0; i < 18; i++)
            {
                // Eighteen copies of key 6 are added so that the bag is full, as the next
                // assertions expect.
                Database.PremiumKey(6);
            }
            Database.DropItemById(7, new MazeCell(1, 0).WorldPosition);
            room.Run.Do("wait 4");
            Assert.Equal(1, Room.Dropped(7));
            // The full-bag message must appear exactly once even though the drop stays within
            // reach for four seconds.
            Assert.Single(GameGUI.inst.InfoTexts.FindAll(o => o.Text == "Inventory is full"));
        }
    }
}

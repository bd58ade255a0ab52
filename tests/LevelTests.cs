/*
 * The static Hero class turns player actions into GameRun command strings (click, key, touch,
 * hold, wait). Each action is followed by a wait long enough for a turn, step or hit to finish.
 * LevelTests uses these helpers in the first level and checks the player's and the mob's cells
 * against Levels.Way(0), which the winning test walks cell by cell. Several tests read and set
 * CharacterManager.Current and Options.Instance directly to set up or check numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A new hero made through the main menu and taken into its level, and the moves a player makes
/// there. The first level's start cell faces a closed door, with the lever on the wall behind.
/// </summary>
public static class Hero
{
    /// <summary>
    /// The caller owns the returned run and disposes it, as each test does with using.
    /// </summary>
    public static GameRun Enter()
    {
        var run = new GameRun();
        run.Restart();
        Enter(run);
        return run;
    }

    /// <summary>
    /// This overload is separate so that a test can edit the level prefab after Restart and before
    /// the hero enters, as AMobBehindAClosedWallDoesNotAttack does.
    /// </summary>
    public static void Enter(GameRun run)
    {
        // The waits let each menu screen load before the next click. The hero is named Bob, which
        // TheLevelComesBackAsItWasLeft clicks again to re-enter.
        run.Do("click Play", "wait 1", "click New hero", "wait 1", "type Bob", "click Create", "wait 1", "click Bob", "wait 2");
    }

    // A touch held for the given seconds on the control drawn last frame with that style.
    public static void Hold(GameRun run, string style, float seconds)
    {
        Rect r;
        UnityEngine.IMGUI.GUIDriver.FindControl(style, 1, out r);
        // A GUI rect counts y from the top, but the hold command takes y from the bottom. For
        // example, on a 1280-high screen a control centred at GUI y 1000 is held at 280.
        run.Do(string.Format("hold {0} {1} {2}", r.center.x, Screen.height - r.center.y, seconds));
    }

    public static PlayerController Player
    {
        get { return PlayerController.inst; }
    }

    public static MobClass Mob
    {
        get
        {
            var mob = GameObject.Find("mob");
            // This returns null once no object named mob exists, which the tap loop in the winning
            // test relies on to stop.
            return mob == null ? null : mob.GetComponent<MobClass>();
        }
    }

    public static void Face(GameRun run, Direction direction)
    {
        // There are at most four right turns, so a direction that is never reached cannot loop
        // forever; each 0.6 s wait lets a turn finish.
        for (int i = 0; i < 4 && Player.currentDirection != direction; i++)
        {
            run.Do("click arrowRight", "wait 0.6");
        }
    }

    public static void Step(GameRun run, MazeCell to)
    {
        // The target must be the cell next to the player's current cell; the hero faces it and
        // then steps forward once.
        Face(run, Levels.DirectionTo(Player.CurrentPoint, to));
        run.Do("key UpArrow", "wait 0.8");
    }

    /// <summary>
    /// A tap in the middle of the view: it uses what is ahead, or hits.
    /// </summary>
    public static void Tap(GameRun run)
    {
        // Point (360, 640) is the middle of the view, which the other tests also touch.
        run.Do("touch 360 640", "wait 0.6");
    }

    public static void OpenDoor(GameRun run)
    {
        // The starting facing is saved so that the hero can turn left, tap and turn back; the
        // final wait lets the door finish opening.
        Direction facing = Player.currentDirection;
        Face(run, Direction.Left);
        Tap(run);
        Face(run, facing);
        run.Do("wait 1");
    }
}

public class LevelTests
{
    [Fact]
    public void EnteringALevelPutsThePlayerOnTheStartWithThePanel()
    {
        using (var run = Hero.Enter())
        {
            List<MazeCell> way = Levels.Way(0);
            // The player must start on the first cell of the way, facing the second.
            Assert.Equal(way[0].X, Hero.Player.CurrentPoint.X);
            Assert.Equal(way[0].Y, Hero.Player.CurrentPoint.Y);
            Assert.Equal(Levels.DirectionTo(way[0], way[1]), Hero.Player.currentDirection);
            foreach (var part in new[] { "flask_red", "flask_blue", "player_bars_frame", "equip0", "equip1", "arrowUp",
                "buttonCharacter", "buttonInventory", "buttonMap", "buttonShop", "buttonPause" })
            {
                Assert.Contains(part, run.Screen);
            }
        }
    }

    [Fact]
    public void WalkingTheWayPastTheDoorWinsAndNextLoadsTheNextLevel()
    {
        using (var run = Hero.Enter())
        {
            List<MazeCell> way = Levels.Way(0);
            MazeCell start = Hero.Player.CurrentPoint;
            // The closed door ahead and the outer wall behind.
            run.Do("key UpArrow", "wait 1", "key DownArrow", "wait 1");
            // Assert.Same checks that the player is still on the same cell object, so neither key
            // moved the player.
            Assert.Same(start, Hero.Player.CurrentPoint);

            // The mob comes up to the door's cell and is beaten there.
            Hero.OpenDoor(run);
            // The hero taps up to 20 times, stopping as soon as Hero.Mob is null.
            for (int i = 0; i < 20 && Hero.Mob != null; i++)
            {
                Hero.Tap(run);
            }
            // Each step goes from the previous way cell to the next, and arrival is checked before
            // the next step.
            for (int i = 1; i < way.Count; i++)
            {
                Hero.Step(run, way[i]);
                Assert.Equal(way[i].X, Hero.Player.CurrentPoint.X);
                Assert.Equal(way[i].Y, Hero.Player.CurrentPoint.Y);
            }
            run.Do("wait 0.5");
            Assert.Contains("The Cellar", run.Screen);
            Assert.Contains("Level complete!", run.Screen);
            Assert.Contains("Gift: 1 gem!", run.Screen);
            // The "Gift: 1 gem!" reward shows up as Options.Instance.Gold equal to 1.
            Assert.Equal(1, Options.Instance.Gold);

            run.Do("click Next", "wait 2");
            Assert.Equal(Levels.Way(1)[0].X, Hero.Player.CurrentPoint.X);
            Assert.Equal(Levels.Way(1)[0].Y, Hero.Player.CurrentPoint.Y);
            // Pressing Next must already have written progress level 1 to the character save in
            // slot 0.
            var saved = (CharacterClass)Options.Deserialize(CharacterManager.GetSaveFileName(0));
            Assert.Equal(1, saved.ProgressLevel);
        }
    }

    [Fact]
    public void AHeldArrowTurnsOrStepsAndATapThatAnotherControlTookMovesNothing()
    {
        var room = new Room();
        using (room.Run)
        {
            room.Play();
            // A 0.3 s hold on the right arrow is one turn.
            Hero.Hold(room.Run, "arrowRight", 0.3f);
            Assert.Equal(Direction.Right, Hero.Player.currentDirection);
            Hero.Hold(room.Run, "arrowDown", 1.5f);
            Assert.Equal(0, Hero.Player.CurrentPoint.X);
            Assert.Equal(0, Hero.Player.CurrentPoint.Y);

            // The info screen's Back lies over the right arrow.
            room.Run.Do("wait 0.5", "click buttonCharacter", "wait 0.5", "click Back", "wait 1");
            // The click on Back must not also reach the right arrow underneath it, so the facing
            // stays Right.
            Assert.Equal(Direction.Right, Hero.Player.currentDirection);
        }
    }

    [Fact]
    public void AMobBehindAClosedWallDoesNotAttack()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            // The mob waits across the start cell's closed forward wall, quick to attack, and the
            // chest by that wall is taken away.
            var level = (GameObject)Resources.Load("Levels/level_prefab_0");
            // These edits are made to the prefab that Resources.Load returns, before Hero.Enter
            // loads the level, so the entered level carries them. The mob stands on
            // Levels.Way(0)[3].
            level.transform.Find("chest").position += Vector3.up * 10;
            var mob = level.transform.Find("mobs/mob");
            mob.position = Levels.Way(0)[3].WorldPosition;
            mob.GetComponent<MobClass>().AttackCooldown = 0.5f;
            Hero.Enter(run);
            CharacterClass hero = CharacterManager.Current;
            // The hero's health is taken after entering; five seconds later it must be unchanged.
            float health = hero.Health;
            run.Do("wait 5");
            Assert.Equal(health, hero.Health);
        }
    }

    [Fact]
    public void TheMobComesAlongTheWayHitsThroughTheDefenceAndDefeatOffersRespawn()
    {
        using (var run = Hero.Enter())
        {
            List<MazeCell> way = Levels.Way(0);
            Hero.OpenDoor(run);
            run.Do("wait 1");
            Assert.Equal(way[1].X, Hero.Mob.Controller.CurrentPoint.X);
            Assert.Equal(way[1].Y, Hero.Mob.Controller.CurrentPoint.Y);

            CharacterClass hero = CharacterManager.Current;
            float health = hero.Health;
            // The loop polls every 0.05 s for up to 6 s. health keeps the last value before the
            // drop, so the difference is one hit.
            for (int i = 0; i < 120 && hero.Health >= health; i++)
            {
                health = hero.Health;
                run.Do("wait 0.05");
            }
            // Worked example: Damage 30 with Defence 20 gives 30 × 0.67 × (1 − 0.1) = 18.09, and
            // the check allows ±0.1 around that.
            float hit = Hero.Mob.Damage * 0.67f * (1 - hero.Bonuses[BonuseType.Defence] * 0.005f);
            Assert.InRange(health - hero.Health, hit - 0.1f, hit + 0.1f);

            // With 1 health left, eight seconds gives the mob time to defeat the hero.
            hero.Health = 1;
            run.Do("wait 8");
            Assert.Equal(GameStatusEnum.Defeat, GameGUI.inst.GameStatus);
            foreach (var text in new[] { "Defeat", "Load save", "Restart level", "Main menu" })
            {
                Assert.Contains(text, run.Screen);
            }
            // With no gems, Revive opens the gem shop; the two Backs then close it and return to
            // the defeat screen.
            run.Do("click Revive x1", "wait 0.5");
            Assert.Contains("Pile of gems", run.Screen);
            run.Do("click Back", "wait 0.5", "click Back", "wait 0.5");

            // With one gem the revive succeeds, refills health to the Health bonus and spends the
            // gem, leaving Gold at 0.
            Options.AddGems(1);
            run.Do("click Revive x1");
            Assert.Equal(GameStatusEnum.Game, GameGUI.inst.GameStatus);
            Assert.False(hero.IsDead);
            Assert.Equal(hero.Bonuses[BonuseType.Health], hero.Health, 0.5f);
            Assert.Equal(0, Options.Instance.Gold);
        }
    }

    [Fact]
    public void TapSwipeAndChargeHitTheMobAndItsExpAndLootComeToTheHero()
    {
        using (var run = Hero.Enter())
        {
            List<MazeCell> way = Levels.Way(0);
            CharacterClass hero = CharacterManager.Current;
            Hero.OpenDoor(run);
            run.Do("wait 1");
            MobClass mob = Hero.Mob;
            // Raising the mob to 500 health keeps it alive through all the hits below.
            mob.MaxHealth = mob.Health = 500;
            float damage = hero.Bonuses[BonuseType.Damage];

            Hero.Tap(run);
            // A tap may land as one hit or two, so either health value is accepted.
            Assert.Contains(mob.Health, new[] { 500 - damage, 500 - 2 * damage });
            Assert.Contains("mobinfo_fon", run.Screen);
            Assert.Contains(string.Format("\"{0:0}\"", 500 - mob.Health), run.Screen);

            float health = mob.Health;
            float mana = hero.Mana;
            // A horizontal swipe across the middle must deal 2 or 4 times the damage and cost
            // between Str − 0.5 and Str mana.
            run.Do("drag 200 640 500 640", "wait 0.1");
            Assert.Contains(health - mob.Health, new[] { 2 * damage, 4 * damage });
            Assert.InRange(mana - hero.Mana, hero.Bonuses[BonuseType.Str] - 0.5f, hero.Bonuses[BonuseType.Str]);
            run.Do("wait 1");

            health = mob.Health;
            mana = hero.Mana;
            // Held still past a second the touch charges, and its release spends a share of the
            // mana for a stronger hit.
            run.Do("hold 360 640 1.8", "wait 0.1");
            Assert.True(health - mob.Health > 1.5f * damage);
            Assert.True(hero.Mana < mana - 20);
            run.Do("wait 1.5");

            // Held on, the charge is Ready 2.5 s after it started and fires by itself with all
            // the mana.
            health = mob.Health;
            run.Do("hold 360 640 3.7");
            Assert.True(health - mob.Health > 3 * damage);
            Assert.True(hero.Mana < 5);
            run.Do("wait 1.5");

            // With exp one short of the threshold and the mob at 1 health, a single killing tap
            // must raise the hero to level 2. The loop waits up to 3 s for this.
            hero.Exp = hero.ExpForNextLevel - 1;
            mob.Health = 1;
            Hero.Tap(run);
            for (int i = 0; i < 60 && hero.Level == 1; i++)
            {
                run.Do("wait 0.05");
            }
            Assert.Equal(2, hero.Level);
            Assert.Equal(13, hero.StatPoints);
            Assert.Contains("level_up_image", run.Screen);

            // Stepping onto the mob's cell and waiting lets its dropped gear reach the inventory.
            Hero.Step(run, way[1]);
            run.Do("wait 5");
            Assert.NotNull(hero.Inventory.items.Find(o => o.Item is ItemGear));
        }
    }

    [Fact]
    public void ATapOpensTheChestIntoTheInventoryAndTheLeverOpensTheDoor()
    {
        using (var run = Hero.Enter())
        {
            // The first level's chest stands by the start cell's closed forward wall.
            Hero.Face(run, Direction.Forward);
            Hero.Tap(run);
            var chest = GameObject.Find("chest").GetComponent<Container>();
            Assert.Equal(ObjectActionEnum.Open, chest.Status);
            // An opened chest must also stop blocking, so its collider is disabled.
            Assert.False(chest.collider.enabled);
            run.Do("wait 4");
            // After four seconds the chest's contents must be in the inventory.
            Assert.NotNull(CharacterManager.Current.Inventory.items.Find(o => o.Item != null));

            var door = GameObject.Find("door");
            // The closed door blocks with its collider until the lever opens it.
            Assert.True(door.collider.enabled);
            Hero.OpenDoor(run);
            Assert.Equal(ObjectActionEnum.Open, GameObject.Find("lever").GetComponent<ControlledByPlayer>().Status);
            Assert.Equal(ObjectActionEnum.Open, door.GetComponent<DoorOpen>().Status);
            Assert.False(door.collider.enabled);
        }
    }

    [Fact]
    public void PlayAutosavesEvery120Seconds()
    {
        using (var run = Hero.Enter())
        {
            // This is the save path for level 0 in slot 0, which must not exist yet at 100 s but
            // must exist by 125 s, so the autosave comes at 120 s.
            string save = WorldLoader.GetSaveFileName(0, 0);
            run.Do("wait 100");
            Assert.False(System.IO.File.Exists(save));
            run.Do("wait 25");
            Assert.True(System.IO.File.Exists(save));
            Assert.Contains("SaveGame", run.Output);
        }
    }

    [Fact]
    public void TheLevelComesBackAsItWasLeft()
    {
        using (var run = Hero.Enter())
        {
            List<MazeCell> way = Levels.Way(0);
            Hero.OpenDoor(run);
            run.Do("wait 1");
            Hero.Tap(run);
            float health = Hero.Mob.Health;
            Assert.True(health < Hero.Mob.MaxHealth);
            // Facing forward before leaving makes Forward the facing that must come back. Tapping
            // the chest here leaves dropped items in the world, which are counted.
            Hero.Face(run, Direction.Forward);
            Hero.Tap(run);
            int dropped = WorldBehaviour.instance.GetComponentsInChildren<DroppedItem>().Length;
            Assert.True(dropped > 0);
            // The hero leaves through pause and the main menu, then re-enters as Bob, so the level
            // is rebuilt from its save.
            run.Do("click buttonPause", "wait 0.3", "click Main menu", "wait 1", "click Play", "wait 1", "click Bob", "wait 2");

            Assert.Equal(health, Hero.Mob.Health);
            Assert.Equal(way[1].X, Hero.Mob.Controller.CurrentPoint.X);
            Assert.Equal(way[1].Y, Hero.Mob.Controller.CurrentPoint.Y);
            Assert.Equal(dropped, WorldBehaviour.instance.GetComponentsInChildren<DroppedItem>().Length);
            Assert.Equal(ObjectActionEnum.Open, GameObject.Find("chest").GetComponent<Container>().Status);
            Assert.Equal(ObjectActionEnum.Open, GameObject.Find("door").GetComponent<DoorOpen>().Status);
            // The player comes back to the start cell, not to where the hero stood.
            Assert.Equal(way[0].X, Hero.Player.CurrentPoint.X);
            Assert.Equal(Direction.Forward, Hero.Player.currentDirection);
        }
    }
}

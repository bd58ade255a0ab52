/*
 * Each test enters a live first level through Hero.Enter and disposes the returned GameRun when it
 * ends. In between, it calls CharacterClass, Inventory, Database and WorldLoader directly, without
 * going through the GUI. The hero under test is CharacterManager.Current, and the level root is
 * WorldBehaviour.instance. Each assertion pins one number or state that other code depends on.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the level's jobs rest on, tried in a live level.
/// </summary>
public class LevelRuleTests
{
    [Fact]
    public void DamageIsCutByItsDefenceAndKillsAtZero()
    {
        using (Hero.Enter())
        {
            CharacterClass hero = CharacterManager.Current;
            hero.Bonuses[BonuseType.Defence] = 40;
            hero.Bonuses[BonuseType.MageDefence] = 250;
            hero.Health = 100;
            // Defence 40 removes 40 × 0.005 = 20% of physical damage, so 10 costs 8 and health
            // falls from 100 to 92.
            hero.TakeDamage(10, DamageTypeEnum.Physical, Vector3.zero);
            Assert.Equal(92, hero.Health, 0.01f);
            // Magic defence 250 would remove 125% of the damage, so a magic hit must deal nothing
            // rather than heal; health stays at 92.
            hero.TakeDamage(10, DamageTypeEnum.Magic, Vector3.zero);
            Assert.Equal(92, hero.Health, 0.01f);
            // Chaos damage ignores both defences, so the full 10 is taken: 92 → 82.
            hero.TakeDamage(10, DamageTypeEnum.Chaos, Vector3.zero);
            Assert.Equal(82, hero.Health, 0.01f);
            // The 90 chaos damage exceeds the 82 health left; health must stop at 0, not go
            // negative, and the hero must be dead.
            hero.TakeDamage(90, DamageTypeEnum.Chaos, Vector3.zero);
            Assert.True(hero.IsDead);
            Assert.Equal(0, hero.Health);
        }
    }

    [Fact]
    public void ExpPastSeveralThresholdsRaisesEachLevel()
    {
        using (Hero.Enter())
        {
            CharacterClass hero = CharacterManager.Current;
            // After these 150 exp the hero must still be level 1.
            hero.AddExp(150);
            Assert.Equal(1, hero.Level);
            // This is the exp needed at level 2: 100 × e^0.38 ≈ 146.2.
            float second = 100f * Mathf.Exp(2 * 0.19f);
            // One AddExp call must cross two thresholds and carry the remainder, so exactly the
            // extra 11 is left at level 3.
            hero.AddExp(second + 11);
            Assert.Equal(3, hero.Level);
            Assert.Equal(11, hero.Exp, 0.01f);
            // The threshold at level 3 is 100 × e^0.57 ≈ 176.8.
            Assert.Equal(100f * Mathf.Exp(3 * 0.19f), hero.ExpForNextLevel, 0.01f);
            // Level 2 gives 13 stat points in LevelTests and level 3 gives 18 here, so each level
            // adds 5.
            Assert.Equal(18, hero.StatPoints);
        }
    }

    [Fact]
    public void HandsHoldOneWeaponGearNeedsItsStatAndAHandPotionIsRefilled()
    {
        using (Hero.Enter())
        {
            CharacterClass hero = CharacterManager.Current;
            Inventory inventory = hero.Inventory;
            // These are level-1 items with different slots and stats. The argument 1f on the heavy
            // chest makes it unwearable for a new hero, while the 0f items are wearable.
            ItemGear sword = Database.GenerateItem(1, StatsEnum.Str, 0, 0f, 0);
            ItemGear bow = Database.GenerateItem(1, StatsEnum.Agi, 0, 0f, 0);
            ItemGear helm = Database.GenerateItem(1, StatsEnum.Str, 2, 0f, 0);
            ItemGear heavy = Database.GenerateItem(1, StatsEnum.Str, 3, 1f, 0);
            ItemPotions potion = Database.GetUsableItem(new CustomVector(1, 1), BonuseType.Health);
            // A bag slot accepts any item, but an equip slot checks both the item's slot and the
            // hero's stats.
            Assert.False(inventory.IsCanPlace(inventory.equip[3], heavy));
            Assert.True(inventory.IsCanPlace(inventory.items[5], heavy));
            Assert.False(inventory.IsCanPlace(inventory.equip[3], helm));
            Assert.False(inventory.IsCanPlace(inventory.equip[2], sword));
            Assert.False(inventory.IsCanPlace(inventory.equip[2], potion));

            // TryEquipItem moves the item from the bag slot into its equip slot.
            inventory.items[0].Item = sword;
            hero.TryEquipItem(inventory.items[0]);
            Assert.Same(sword, inventory.equip[0].Item);
            // The second hand refuses a weapon while the first hand holds one.
            Assert.False(inventory.IsCanPlace(inventory.equip[1], bow));
            inventory.items[0].Item = bow;
            // Equipping the bow over the sword swaps them: the bow goes into equip[0] and the
            // sword back into the bag slot the bow came from.
            hero.TryEquipItem(inventory.items[0]);
            Assert.Same(bow, inventory.equip[0].Item);
            Assert.Same(sword, inventory.items[0].Item);
            // Damage is recomputed on equip as half of Stats[1] plus the equipped weapon's damage.
            Assert.Equal(hero.Stats[1] * 0.5f + bow.Parametres[BonuseType.Damage], hero.Bonuses[BonuseType.Damage], 0.01f);

            inventory.items[1].Item = potion;
            hero.TryEquipItem(inventory.items[1]);
            Assert.Same(potion, inventory.equip[1].Item);
            // The spare potion is a separate object with the same StuffId, bonus and value, so it
            // counts as a refill for the hand.
            var spare = new ItemPotions { StuffId = potion.StuffId, Bonuse = potion.Bonuse, Value = potion.Value };
            inventory.items[2].Item = spare;
            hero.Health = 10;
            // Using the hand potion heals by its Value, pulls the matching spare from the bag into
            // the hand, and empties that bag slot.
            inventory.UseItem(inventory.equip[1]);
            Assert.Equal(10 + potion.Value, hero.Health, 0.01f);
            Assert.Same(spare, inventory.equip[1].Item);
            Assert.Null(inventory.items[2].Item);
        }
    }

    [Fact]
    public void TheWorldSaveReadsBackInBothFormats()
    {
        using (var run = Hero.Enter())
        {
            // Opening the door and tapping changes the door, the lever and the mob's health, so
            // the save has state that differs from the prefab.
            Hero.OpenDoor(run);
            run.Do("wait 1");
            Hero.Tap(run);
            GameObject world = WorldBehaviour.instance;
            // A second door of the same name is left out of the save.
            var door = world.GetComponentInChildren<DoorOpen>();
            var twin = (GameObject)Object.Instantiate(door.gameObject);
            twin.name = door.gameObject.name;
            twin.transform.parent = door.transform.parent;
            // Each format is saved and loaded in turn, Android first, into a fresh copy of the
            // level prefab with a new Maze.
            foreach (bool ios in new[] { false, true })
            {
                if (ios)
                {
                    WorldLoader.SaveWorldIos(world, 0, 0);
                }
                else
                {
                    WorldLoader.SaveWorldAndroid(world, 0, 0);
                }
                var copy = (GameObject)Object.Instantiate(Resources.Load("Levels/level_prefab_0"));
                var maze = new Maze();
                // The load must report success and restore the mob's health, the door, the lever
                // and the player's facing as Maze.StartDirection.
                Assert.True(ios ? WorldLoader.LoadWorldIos(copy, maze, 0, 0) : WorldLoader.LoadWorldAndroid(copy, maze, 0, 0));
                Assert.Equal(Hero.Mob.Health, copy.GetComponentInChildren<MobClass>().Health);
                Assert.Equal(ObjectActionEnum.Open, copy.GetComponentInChildren<DoorOpen>().Status);
                Assert.Equal(ObjectActionEnum.Open, copy.GetComponentInChildren<ControlledByPlayer>().Status);
                Assert.Equal(Hero.Player.currentDirection, maze.StartDirection);
                // The copy is destroyed at once so that the next pass's GetComponentInChildren
                // cannot find it.
                Object.DestroyImmediate(copy);
            }
        }
    }

    [Fact]
    public void DropQualitySetsHowManyItemsAndBonusesTheLootRolls()
    {
        using (Hero.Enter())
        {
            // Drops are created as children of the world root, which is where the loop below
            // counts them.
            GameObject world = WorldBehaviour.instance;
            // Per quality: fewest and most gear a drop holds, and the bonuses on each.
            var rolls = new Dictionary<DropQualityEnum, int[]>
            {
                { DropQualityEnum.Poor, new[] { 0, 1, 0 } },
                { DropQualityEnum.Normal, new[] { 1, 2, 1 } },
                { DropQualityEnum.Best, new[] { 2, 3, 2 } },
            };
            foreach (var quality in rolls)
            {
                // The starting values 9 and 0 lie outside any expected count, so 40 rolls must
                // actually reach both bounds for the test to pass.
                int fewest = 9, most = 0;
                for (int i = 0; i < 40; i++)
                {
                    // CustomVector(1, 2) is the level range the generated gear must fall within.
                    Database.GenerateLootDropItems(quality.Key, 0, new CustomVector(1, 2), Vector3.zero);
                    int gear = 0;
                    foreach (DroppedItem drop in world.GetComponentsInChildren<DroppedItem>())
                    {
                        var item = drop.item as ItemGear;
                        if (item != null)
                        {
                            gear++;
                            Assert.Equal(quality.Value[2], item.Quality);
                            Assert.InRange(item.Level, 1, 2);
                        }
                        // Each drop is destroyed immediately, so the next roll counts only its own
                        // items.
                        Object.DestroyImmediate(drop.gameObject);
                    }
                    fewest = Mathf.Min(fewest, gear);
                    most = Mathf.Max(most, gear);
                }
                // For example, Poor must yield no gear on some roll and one item on another, never
                // more.
                Assert.Equal(quality.Value[0], fewest);
                Assert.Equal(quality.Value[1], most);
            }
        }
    }
}

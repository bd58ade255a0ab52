/*
 * Drives the level's windows through GameRun's scripted input (click, touch, drag, key and wait)
 * after Hero.Enter has put a character into a level. Each test then checks both the drawn screen
 * dump and the game objects behind it. Touch points come from the slots' own rectangles, so the
 * input follows whatever layout the last frame drew. Items and stats are set up directly through
 * the inventory, database and character objects. Their effects are read back from those objects,
 * from Bonuses, and from the save files that the windows write.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The level's windows: inventory, character info, map, shop and pause.
/// </summary>
public class LevelWindowTests
{
    // A touch at the middle of a slot as the last frame drew it.
    static string At(InventorySlot slot)
    {
        // GUI rectangles count y down from the top, but touches count it up from the bottom, so y
        // is flipped. On a 1280-pixel-high screen, a slot centred at y 100 is touched at 1180. The
        // result is the "x y" pair that the touch and drag commands take.
        return string.Format("{0} {1}", slot.Position.center.x, UnityEngine.Screen.height - slot.Position.center.y);
    }

    // Two taps with a frame without touch between them.
    static void DoubleTap(GameRun run, InventorySlot slot)
    {
        // Both taps hit the same centre. The trailing wait lets the equip or unequip finish before
        // callers read the slots.
        run.Do("touch " + At(slot), "wait 0.1", "touch " + At(slot), "wait 1");
    }

    [Fact]
    public void TheInventoryComparesEquipsMovesDropsAndAPotionInHandIsDrunk()
    {
        using (var run = Hero.Enter())
        {
            CharacterClass hero = CharacterManager.Current;
            Inventory inventory = hero.Inventory;
            // PlaceNewItem fills bag slots in order, and the rest of the test relies on this: the
            // armour lands in items[0], the potion in items[1] and the sword in items[2].
            ItemGear armour = Database.GenerateItem(1, StatsEnum.Str, 3, 0f, 0);
            inventory.PlaceNewItem(armour);
            inventory.PlaceNewItem(Database.GetUsableItem(new CustomVector(1, 1), BonuseType.Health));
            ItemGear sword = Database.GenerateItem(1, StatsEnum.Str, 0, 0f, 0);
            inventory.PlaceNewItem(sword);
            // Defence with nothing equipped, which every later bonus check adds to or returns to.
            float defence = hero.Bonuses[BonuseType.Defence];

            run.Do("click buttonInventory", "wait 0.2");
            // One touch on a bag item opens its comparison panel. Its buttons are found as quoted
            // labels in the screen dump.
            run.Do("touch " + At(inventory.items[0]), "wait 1");
            foreach (var text in new[] { "Equip", "Destroy", "Back" })
            {
                Assert.Contains(string.Format("\"{0}\"", text), run.Screen);
            }
            run.Do("click Back", "wait 1");

            DoubleTap(run, inventory.items[0]);
            // The armour goes to equip[3], and Bonuses is recomputed at once: defence rises by
            // exactly the armour's Defence parameter, within 0.01.
            Assert.Same(armour, inventory.equip[3].Item);
            Assert.Equal(defence + armour.Parametres[BonuseType.Defence], hero.Bonuses[BonuseType.Defence], 0.01f);
            // With sound off, the unequip plays no sound at the camera.
            SoundManager.Instance.Enabled = false;
            DoubleTap(run, inventory.equip[3]);
            Assert.Null(GameObject.Find("sound_dress_down"));
            // The unequipped armour comes back to the first free bag slot, items[0], and no
            // placement error is shown.
            Assert.Same(armour, inventory.items[0].Item);
            Assert.DoesNotContain("Can't put it here", run.Screen);
            Assert.Equal(defence, hero.Bonuses[BonuseType.Defence], 0.01f);

            // A drag between bag slots moves the item and leaves the source slot empty.
            run.Do("drag " + At(inventory.items[0]) + " " + At(inventory.items[7]), "wait 1");
            Assert.Same(armour, inventory.items[7].Item);
            Assert.Null(inventory.items[0].Item);
            // Dropping onto an equip slot equips the item just as a double tap does, with the same
            // defence gain.
            run.Do("drag " + At(inventory.items[7]) + " " + At(inventory.equip[3]), "wait 1");
            Assert.Same(armour, inventory.equip[3].Item);
            Assert.Equal(defence + armour.Parametres[BonuseType.Defence], hero.Bonuses[BonuseType.Defence], 0.01f);
            // Dragged from equip[3] to a fixed screen point, the armour leaves the slot and
            // defence falls back to its base.
            run.Do("drag " + At(inventory.equip[3]) + " 561 781", "wait 1");
            Assert.Null(inventory.equip[3].Item);
            Assert.Equal(defence, hero.Bonuses[BonuseType.Defence], 0.01f);
            run.Do("drag " + At(inventory.items[2]) + " " + At(inventory.equip[0]), "wait 1");
            Assert.Same(sword, inventory.equip[0].Item);
            // Damage is Stats[0] times 1.5 plus the weapon's Damage. With Stats[0] at 5 and a
            // sword giving 4, that is 7.5 + 4 = 11.5.
            Assert.Equal(hero.Stats[0] * 1.5f + sword.Parametres[BonuseType.Damage], hero.Bonuses[BonuseType.Damage], 0.01f);

            // A potion dragged into a hand is drunk by a tap on it outside the inventory.
            run.Do("drag " + At(inventory.items[1]) + " " + At(inventory.equip[1]), "wait 1");
            // Back closes the inventory, so the next touch lands on the hand slot as the level
            // view draws it.
            run.Do("click Back", "wait 0.5");
            var potion = (ItemPotions)inventory.equip[1].Item;
            // Health is set to a known base just before the tap. The range then allows the result
            // to be up to one point above that base plus the potion's value.
            hero.Health = 10;
            run.Do("touch " + At(inventory.equip[1]), "wait 0.1");
            // Drinking the potion empties the hand slot.
            Assert.Null(inventory.equip[1].Item);
            Assert.InRange(hero.Health, 10 + potion.Value, 11 + potion.Value);
        }
    }

    [Fact]
    public void UnderTheComparisonPanelTheHiddenHandAndDropSlotsTakeNoTouch()
    {
        using (var run = Hero.Enter())
        {
            Inventory inventory = CharacterManager.Current.Inventory;
            inventory.PlaceNewItem(Database.GenerateItem(1, StatsEnum.Str, 3, 0f, 0));
            ItemGear helm = Database.GenerateItem(1, StatsEnum.Str, 2, 0f, 0);
            // The helm and potion are put straight into slots without PlaceNewItem, which fixes
            // their places at items[3] and the hand slot equip[1].
            inventory.items[3].Item = helm;
            ItemPotions potion = Database.GetUsableItem(new CustomVector(1, 1), BonuseType.Health);
            inventory.equip[1].Item = potion;
            // The comparison panel for the first item is opened before the touches under test.
            run.Do("click buttonInventory", "wait 0.2", "touch " + At(inventory.items[0]), "wait 1");

            // With the panel open, this bag slot lies where the drop slot was drawn, and the
            // panel's Back where the hand was.
            run.Do("touch " + At(inventory.items[3]), "wait 1");
            // The helm still sits in items[3], so the touch did not reach the drop slot. The Equip
            // label shows that it opened the helm's own panel instead.
            Assert.Same(helm, inventory.items[3].Item);
            Assert.Contains("\"Equip\"", run.Screen);
            run.Do("click Back", "wait 1");
            // Back closed the panel without the hand taking the touch, so the potion stays and the
            // full inventory is still open.
            Assert.Same(potion, inventory.equip[1].Item);
            Assert.DoesNotContain("\"Equip\"", run.Screen);
            Assert.True(GameGUI.inst.IsShowFullInventory);
        }
    }

    [Fact]
    public void CharacterInfoRaisesAStatAndSavesItAndTogglesTheHelp()
    {
        using (var run = Hero.Enter())
        {
            run.Do("click buttonCharacter", "wait 0.5");
            // A fresh hero is named Bob and has 8 free points.
            foreach (var text in new[] { "\"Bob\"", "\"Free points\"", "\"8\"", "\"Strength\"", "\"Damage\"" })
            {
                Assert.Contains(text, run.Screen);
            }
            // The saved file for slot 0 already holds Stats[0] at 6 and 7 free points. So + both
            // changed the character and wrote the save within the half-second wait.
            run.Do("click +", "wait 0.5");
            var saved = (CharacterClass)Options.Deserialize(CharacterManager.GetSaveFileName(0));
            Assert.Equal(6, saved.Stats[0]);
            Assert.Equal(7, saved.StatPoints);
            Assert.Contains("\"7\"", run.Screen);

            // The question button toggles the help text, and a second click hides it again.
            run.Do("click buttonQuestion", "wait 0.5");
            Assert.Contains("Spend free points to raise your stats.", run.Screen);
            run.Do("click buttonQuestion", "wait 0.5");
            Assert.DoesNotContain("Spend free points to raise your stats.", run.Screen);
        }
    }

    [Fact]
    public void TheMapShowsTheHeroZoomsRecentresAndCloses()
    {
        using (var run = Hero.Enter())
        {
            run.Do("click buttonMap", "wait 0.5");
            // Icons are matched by texture name and their x, y, width and height rectangle.
            Assert.Contains("texture=hero_map_icon (350,630,20,20)", run.Screen);
            run.Do("click mapPlus", "wait 1");
            // Zooming grows the icon from 20 to 23 pixels and moves its corner by 2, so its centre
            // stays near 360,640 (348 + 11.5 = 359.5).
            Assert.Contains("texture=hero_map_icon (348,628,23,23)", run.Screen);
            run.Do("drag 360 640 460 640", "wait 1");
            // A 100-pixel drag to the right moves the icon 100 pixels, from 348 to 448, and keeps
            // its size.
            Assert.Contains("texture=hero_map_icon (448,628,23,23)", run.Screen);
            run.Do("click mapCenter", "wait 1");
            // Recentring returns the icon to its zoomed position but does not undo the zoom.
            Assert.Contains("texture=hero_map_icon (348,628,23,23)", run.Screen);
            run.Do("click mapClose", "wait 0.5");
            Assert.DoesNotContain("hero_map_icon", run.Screen);
            Assert.Contains("buttonMap", run.Screen);
            // Escape also closes the map, and it leaves the game unpaused.
            run.Do("click buttonMap", "wait 0.5", "key Escape", "wait 0.5");
            Assert.DoesNotContain("hero_map_icon", run.Screen);
            Assert.False(GameGUI.inst.Pause);
        }
    }

    [Fact]
    public void TheShopSellsForGemsAndGivesFreeGemsOnce()
    {
        using (var run = Hero.Enter())
        {
            CharacterClass hero = CharacterManager.Current;
            // Escape closes the shop.
            run.Do("click buttonShop", "wait 0.3", "key Escape", "wait 0.3");
            Assert.False(ShopGUI.IsShopOpened);
            // Without the gems to pay, picking a stat point sends the shop to its gem page instead
            // of buying, so StatPoints stays at 8.
            run.Do("click buttonShop", "wait 0.3", "click shopStats", "wait 0.3", "click Stat point", "wait 0.3");
            Assert.Contains("Pile of gems", run.Screen);
            Assert.Equal(8, hero.StatPoints);

            // Together the three free-gem buttons bring the count to 6. The two social ones
            // disappear once used.
            run.Do("click buttonP", "wait 0.3", "click buttonF", "wait 0.3", "click buttonT", "wait 0.3");
            Assert.Equal(6, Options.Instance.Gold);
            Assert.DoesNotContain("buttonF", run.Screen);
            Assert.DoesNotContain("buttonT", run.Screen);
            // An unpaid gem pack buys nothing and goes back to the main page.
            run.Do("click Pile of gems", "wait 1");
            Assert.Equal(6, Options.Instance.Gold);

            // A stat point costs 3 gems: gold goes from 6 to 3, points go from 8 to 9, and the
            // save file already holds 9.
            run.Do("click shopStats", "wait 0.3", "click Stat point", "wait 0.3");
            Assert.Equal(9, hero.StatPoints);
            Assert.Equal(3, Options.Instance.Gold);
            Assert.Equal(9, ((CharacterClass)Options.Deserialize(CharacterManager.GetSaveFileName(0))).StatPoints);
            // A purchase closes the shop.
            run.Do("click Back", "wait 0.3", "click buttonShop", "wait 0.3", "click shopKeys", "wait 0.3", "click Stone key", "wait 0.3");
            // The stone key, item id 9, costs 1 gem, so gold goes from 3 to 2.
            Assert.True(hero.Inventory.IsHaveItem(9));
            Assert.Equal(2, Options.Instance.Gold);

            // One more gem makes 3, which is exactly the stone chest's price, so the purchase
            // leaves 0.
            Options.AddGems(1);
            run.Do("click buttonShop", "wait 0.3", "click shopChests", "wait 0.3", "click Stone chest", "wait 0.3");
            Assert.Equal(0, Options.Instance.Gold);
            Assert.Contains("Added to inventory", run.Screen);
            // Confirming the notice opens the full inventory, with the new item marked and placed
            // in a bag slot.
            run.Do("click Added to inventory", "wait 0.3");
            Assert.NotNull(GameGUI.inst.newItemInInventory);
            Assert.True(GameGUI.inst.IsShowFullInventory);
            Assert.True(hero.Inventory.items.Exists(o => o.Item == GameGUI.inst.newItemInInventory));
        }
    }

    [Fact]
    public void PauseResumesTurnsSoundOffRestartsSwitchesLanguageAndSavesToTheMainMenu()
    {
        using (var run = Hero.Enter())
        {
            CharacterClass hero = CharacterManager.Current;
            run.Do("click buttonPause", "wait 0.3");
            // At the first level the pause menu offers no restart.
            Assert.DoesNotContain("Restart level", run.Screen);
            run.Do("click Sound", "wait 0.3");
            Assert.False(SoundManager.Instance.Enabled);
            run.Do("click Resume", "wait 0.3");
            Assert.False(GameGUI.inst.Pause);

            // Past the first level the level can be started again.
            hero.ProgressLevel = 1;
            // Restart puts the player back on the first point of level 1's way.
            run.Do("click buttonPause", "wait 0.3", "click Restart level", "wait 2");
            Assert.Equal(Levels.Way(1)[0].X, Hero.Player.CurrentPoint.X);
            Assert.Equal(Levels.Way(1)[0].Y, Hero.Player.CurrentPoint.Y);

            // Switching language redraws the pause menu at once, so the next click has to use the
            // Russian label for the main menu.
            run.Do("click buttonPause", "wait 0.3", "click Language", "wait 0.3", "click RUSSIAN", "wait 0.3");
            Assert.Contains("\"Пауза\"", run.Screen);
            run.Do("click Главное меню", "wait 1");
            // Leaving by the menu writes the level 1 world save for slot 0, and the character save
            // with ProgressLevel 1.
            Assert.Equal("mainMenu", Application.loadedLevelName);
            Assert.True(System.IO.File.Exists(WorldLoader.GetSaveFileName(1, 0)));
            Assert.Equal(1, ((CharacterClass)Options.Deserialize(CharacterManager.GetSaveFileName(0))).ProgressLevel);
        }
    }
}

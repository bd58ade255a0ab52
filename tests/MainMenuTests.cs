/*
 * Tests the main menu from a fresh start: GameRun.Restart reloads the game, and clicks, typing and
 * keys move through the hero slots, options, shop and social buttons. Checks read the drawn screen
 * text, the run's log output and the save files on disk. Character saves are looked up by slot
 * through CharacterManager.GetSaveFileName, and world saves by level and slot through
 * WorldLoader.GetSaveFileName. Tests can therefore create these files or look for them directly.
 * Sound, language and seed settings are checked to survive a Restart.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    // Play, the empty slot given (counting empty slots only), the portrait, the name, Create.
    static void CreateHero(GameRun run, int emptySlot, string name)
    {
        // With every slot empty, New hero#N fills slot N-1: #1 writes the save for slot 0, and #3
        // gives character id 2.
        run.Do("click Play", "wait 1", "click New hero#" + emptySlot, "wait 1", "click box#4", "type " + name, "click Create", "wait 1");
    }

    static void WriteWorldSave(int level, int slot)
    {
        // An empty file is enough, because the tests only check whether world saves exist.
        File.WriteAllText(WorldLoader.GetSaveFileName(level, slot), string.Empty);
    }

    [Fact]
    public void CreatesACharacterWhenTheNameHasTwoCharacters()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            // Create is clicked without a wait here: with a one-character name the button is
            // disabled, so nothing gets saved.
            run.Do("click Play", "wait 1", "click New hero#2", "wait 1", "click box#4", "type A", "click Create");
            Assert.Matches("Button \"Create\".* disabled", run.Screen);
            Assert.False(File.Exists(CharacterManager.GetSaveFileName(1)));

            // The label afterwards reads Bo, not ABo, so typing replaces the field's text. Two
            // characters are enough to enable Create.
            run.Do("type Bo", "click Create", "wait 1");
            Assert.True(File.Exists(CharacterManager.GetSaveFileName(1)));
            Assert.Contains("Label \"Bo\"", run.Screen);
            Assert.Contains("Label \"Level: 1, Exp: 0\"", run.Screen);
            // Portrait box#4 is drawn as portrait_3.
            Assert.Contains("texture=portrait_3", run.Screen);
        }
    }

    [Fact]
    public void SavedCharactersComeBackUnlessMadeUnderAnotherSeed()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            CreateHero(run, 1, "Bob");
            // A world save for level 2 in slot 0, which is expected to go away together with Bob.
            WriteWorldSave(2, 0);

            run.Restart();
            run.Do("click Play", "wait 1");
            Assert.Contains("Label \"Bob\"", run.Screen);

            // Once the saved seed changes, the next Play drops Bob and deletes both his character
            // save and his world save.
            Options.Instance.seed++;
            Options.Save();
            run.Restart();
            run.Do("click Play", "wait 1");
            Assert.DoesNotContain("Bob", run.Screen);
            Assert.False(File.Exists(CharacterManager.GetSaveFileName(0)));
            Assert.False(File.Exists(WorldLoader.GetSaveFileName(2, 0)));
        }
    }

    [Fact]
    public void DeleteAsksFirstAndRemovesOnlyThatSlotsSaves()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            CreateHero(run, 1, "Bob");
            // World saves for two slots, so the test can show that deleting slot 0 leaves slot 1's
            // save alone.
            WriteWorldSave(3, 0);
            WriteWorldSave(3, 1);

            run.Do("click deleteSlot", "wait 1");
            Assert.Contains("Delete this hero?", run.Screen);
            run.Do("click No", "wait 1");
            Assert.Contains("Label \"Bob\"", run.Screen);
            Assert.True(File.Exists(CharacterManager.GetSaveFileName(0)));

            run.Do("click deleteSlot", "wait 1", "click Yes", "wait 1");
            Assert.DoesNotContain("Bob", run.Screen);
            // All five slots read New hero again.
            Assert.Equal(5, Regex.Matches(run.Screen, "\"New hero\"").Count);
            Assert.False(File.Exists(CharacterManager.GetSaveFileName(0)));
            Assert.False(File.Exists(WorldLoader.GetSaveFileName(3, 0)));
            Assert.True(File.Exists(WorldLoader.GetSaveFileName(3, 1)));
        }
    }

    [Fact]
    public void SoundAndLanguageAreKeptAcrossRestarts()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            // Sound turns off at once. Language opens a list that offers only the language not in
            // use.
            run.Do("click Options", "wait 1", "click Sound", "click Language", "wait 1");
            Assert.Matches("Toggle \"Sound\".* off", run.Screen);
            Assert.Contains("Button \"RUSSIAN\"", run.Screen);
            Assert.DoesNotContain("ENGLISH", run.Screen);

            run.Do("click RUSSIAN", "wait 1");
            Assert.Contains("Toggle \"Звук\"", run.Screen);
            Assert.Contains("Button \"Назад\"", run.Screen);
            Assert.DoesNotContain("RUSSIAN", run.Screen);

            // After Restart, both the Russian labels and the sound-off setting are back.
            run.Restart();
            Assert.Contains("Button \"Играть\"", run.Screen);
            run.Do("click Настройки", "wait 1");
            Assert.Matches("Toggle \"Звук\".* off", run.Screen);
        }
    }

    [Fact]
    public void ShopOpensOnGemsAndAnUnpaidPackAddsNoGems()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            run.Do("click Shop", "wait 1");
            Assert.Contains("Label \"Gems\"", run.Screen);

            run.Do("click Pile of gems", "wait 4");
            // A pack click logs the store's purchaseProduct call with the full product id. With no
            // payment, the gem count stays 0 both in Options and on screen.
            Assert.Contains("GoogleIAB.purchaseProduct com.examplestudio.game.gems_3", run.Output);
            Assert.Equal(0, Options.Instance.Gold);
            Assert.Contains("Label \"0\"", run.Screen);

            run.Do("click Back", "wait 1");
            Assert.Contains("Button \"Play\"", run.Screen);
        }
    }

    [Fact]
    public void EscapeClosesTheTopmostLayerThenQuits()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            CreateHero(run, 1, "Bob");
            // Escape closes the delete question the way No does, so Bob and his save remain.
            run.Do("click deleteSlot", "wait 1", "key Escape", "wait 1");
            Assert.Contains("Label \"Bob\"", run.Screen);
            Assert.True(File.Exists(CharacterManager.GetSaveFileName(0)));

            // Escape leaves hero creation for the slot list, and a second Escape leaves the list
            // for the main menu.
            run.Do("click New hero", "wait 1", "key Escape", "wait 1");
            Assert.Contains("Label \"Bob\"", run.Screen);
            Assert.DoesNotContain("Create", run.Screen);
            run.Do("key Escape", "wait 1");
            Assert.Contains("Button \"Play\"", run.Screen);

            run.Do("click Options", "wait 1", "key Escape", "wait 1");
            Assert.Contains("Button \"Play\"", run.Screen);
            run.Do("click Shop", "wait 1", "key Escape", "wait 1");
            Assert.Contains("Button \"Play\"", run.Screen);

            // With nothing open, Escape quits: Player.Execute returns false, as it does for the
            // Quit button in the next test.
            Assert.False(Player.Execute("key Escape"));
        }
    }

    [Fact]
    public void AchievementsSocialButtonsAndQuit()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            run.Do("click Achievements", "click buttonF", "click buttonT", "click buttonV");
            // The social buttons only log OpenURL calls with each service's page.
            Assert.Contains("PlayGameServices.showAchievements", run.Output);
            Assert.Contains("OpenURL: https://www.facebook.com/examplestudio", run.Output);
            Assert.Contains("OpenURL: https://twitter.com/examplestudio", run.Output);
            Assert.Contains("OpenURL: https://vk.com/examplestudio", run.Output);
            Assert.False(Player.Execute("click Quit"));
        }
    }

    [Fact]
    public void TappingASavedCharacterStartsTheGameWithIt()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            CreateHero(run, 3, "Bob");
            run.Do("click Bob", "wait 1");
            Assert.Equal("game", Application.loadedLevelName);
            // The third empty slot is slot 2, and the game starts as a normal game with that
            // character.
            Assert.Equal(2, CharacterManager.CurrentCharacterId);
            Assert.Equal("Bob", CharacterManager.Current.Name);
            Assert.Equal(GameType.NormalGame, GameInfo.Current.Type);
        }
    }
}

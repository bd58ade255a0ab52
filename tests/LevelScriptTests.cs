/*
 * Builds small test rooms with Room, attaches a level script to a marked object, plays the room
 * and drives it through GameRun commands. Each test then reads the drawn screen, the console
 * output or the scene objects. The tests cover the rate prompt, the comic after the last level and
 * the first tutorial steps.
 */
using UnityEngine;
using Xunit;

public class LevelScriptTests
{
    [Fact]
    public void RateUsPromptKeepsEitherAnswerAndYesOpensTheMarket()
    {
        // Each answer gets its own Room and GameRun, so its data folder starts empty.
        foreach (var answer in new[] { "Rate", "Not now" })
        {
            var room = new Room();
            using (room.Run)
            {
                room.Mark(null, "script", 0, 0).AddComponent<LevelVoteFor>();
                room.Play();
                Assert.Contains("Like the game? Rate it!", room.Run.Screen);
                room.Run.Do("click " + answer);
                // Only "Rate" writes the market link to the console output; "Not now" must not
                // write it.
                Assert.Equal(answer == "Rate", room.Run.Output.Contains(Options.GetMarketLink));
                Assert.DoesNotContain("Rate it!", room.Run.Screen);

                // Restart keeps the same data folder, so the prompt staying hidden shows that
                // either answer was stored.
                room.Run.Restart();
                room.Play();
                Assert.DoesNotContain("Rate it!", room.Run.Screen);
            }
        }
    }

    [Fact]
    public void ComicAfterTheLastLevelTurnsItsPagesAndReturnsToTheMainMenu()
    {
        var room = new Room();
        using (room.Run)
        {
            // With progress level 9 and the end point moved to cell (1, 0), finishing the room
            // must show the comic pages.
            room.Hero.ProgressLevel = 9;
            room.Level.transform.Find("endPoint").position = new MazeCell(1, 0).WorldPosition;
            room.Play();
            Assert.Contains("texture=comix_0", room.Run.Screen);
            room.Run.Do("touch 360 640", "wait 0.1");
            Assert.Contains("texture=comix_1", room.Run.Screen);
            // After comix_1, two more touches finish the pages, and the final wait lets the main
            // menu scene load.
            room.Run.Do("touch 360 640", "wait 0.1", "touch 360 640", "wait 1");
            Assert.Equal("mainMenu", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TutorialDialogsCloseOnATapAndItsFirstStepWaitsForTheLeverHandle()
    {
        var room = new Room();
        using (room.Run)
        {
            // The tutorial script needs its two dialog speakers, a move target and the named scene
            // objects, all placed as marked objects.
            var level = room.Mark(null, "script", 0, 0).AddComponent<Level1>();
            level.DialogObject1 = room.Mark(null, "skeleton1", 0, 1);
            level.DialogObject2 = room.Mark(null, "skeleton2", 0, 2);
            Room.Clips(level.DialogObject1, "run");
            Room.Clips(level.DialogObject2, "run");
            level.MoveTarget = room.Mark(null, "target", 2, 2);
            foreach (var name in new[] { "Seno11", "WallCracked615", "Pitcher5287", "stopPlayer1", "stopPlayer2" })
            {
                room.Mark(null, name, 1, 1).AddComponent<Renderer>();
            }
            room.Mark(room.Mark(null, "Hand212", 0, 0), "base", 0, 0).AddComponent<Renderer>();
            // The grill door is tied to the Hand212 handle, whose base renderer the test watches.
            room.Door("WallGrillDoor333", 0, 2, "Hand212");
            room.Play();

            room.Run.Do("wait 3", "click Where am I? My head hurts...", "wait 0.1");
            Assert.Contains("You're awake!", room.Run.Screen);
            // The dialog waits and arrow keys play through the first steps. At their end the
            // player must be unable to move and the handle's base must have only one material.
            room.Run.Do("wait 10.5", "key UpArrow", "wait 1", "key RightArrow", "wait 0.6", "key RightArrow", "wait 1");
            Assert.False(PlayerController.inst.CanMove);
            Assert.Single(GameObject.Find("Hand212/base").GetComponent<Renderer>().sharedMaterials);

            // Only after PremiumKey(12) does the step finish: the first skeleton is removed and
            // the handle's base gets a second material.
            Database.PremiumKey(12);
            room.Run.Do("wait 2.5");
            Assert.Null(GameObject.Find("skeleton1"));
            Assert.Equal(2, GameObject.Find("Hand212/base").GetComponent<Renderer>().sharedMaterials.Length);
        }
    }
}

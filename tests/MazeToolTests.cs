/*
 * Tests the grid tools. Room.OpenCells gives an open grid, Maze.Generate builds one, and
 * PathFinder.BuildWorldGrath reads one from colliders placed in the scene. FindPath is checked for
 * length, order, limits and blocking by colliders and closed walls; its result lists the target
 * first and leaves out the start cell. The last test places small scene components (fire flicker,
 * light fade, sound choice, frame-rate counter) and reads their state after fixed waits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MazeToolTests
{
    /// <summary>
    /// A GameObject named box at the given position, with a box collider of the given size. The
    /// grid tests use it for floors, walls and obstacles.
    /// </summary>
    static GameObject Box(float x, float y, float z, Vector3 size)
    {
        var box = new GameObject("box");
        box.transform.position = new Vector3(x, y, z);
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    [Fact]
    public void FindPathGivesTheShortestOpenPathWithinItsSteps()
    {
        using (var run = new GameRun())
        {
            // Cells are 2 units wide, with column i centred at x 2i+1, so a box at x 3, z 1 sits
            // on cell (1,0).
            var cells = Room.OpenCells(3);
            // The path view marks the found path without its start cell.
            var marks = new GameObject("marks").transform;
            new GameObject("path").AddComponent<PathFinder>().StartFinding(cells[0, 0], cells[2, 0], cells, marks);
            run.Do("wait 1.1");
            // The path view marks two cells, the same two that FindPath returns below.
            Assert.Equal(2, marks.Cast<Transform>().Count());
            var path = PathFinder.FindPath(cells, cells[0, 0], cells[2, 0], -1);
            // Going from (0,0) to (2,0) takes two moves, and path[0] is the target.
            Assert.Equal(2, path.Count);
            Assert.Same(cells[2, 0], path[0].Point);
            // (2,2) is four moves away, which is over the limit of 3, so the result is null. The
            // calls with -1 find paths of 2 and 4 moves.
            Assert.Null(PathFinder.FindPath(cells, cells[0, 0], cells[2, 2], 3));

            // A box on (1,0) sends the path round it; closed walls leave no path.
            Box(3, 0.8f, 1, Vector3.one);
            path = PathFinder.FindPath(cells, cells[0, 0], cells[2, 0], -1);
            // The way round the box is (0,0), (0,1), (1,1), (2,1), (2,0), which is four moves.
            // Listed target first it reads (2,0), (2,1), (1,1), (0,1), so path[2] is (1,1).
            Assert.Equal(4, path.Count);
            Assert.Same(cells[1, 1], path[2].Point);
            cells[0, 1].Walls[0] = cells[0, 1].Walls[1] = WallStatuEnum.Close;
            // With (1,0) blocked by the box, closing walls 0 and 1 of (0,1) leaves no path.
            Assert.Null(PathFinder.FindPath(cells, cells[0, 0], cells[2, 0], -1));
        }
    }

    [Fact]
    public void GeneratedMazeReachesEveryCellFromItsStart()
    {
        using (new GameRun())
        {
            var maze = new Maze(7, 5);
            maze.Generate();
            // The start is on the first column and the end on the last, which is column 6 for a
            // width of 7.
            Assert.Equal(0, maze.StartPoint.X);
            Assert.Equal(6, maze.EndPoint.X);
            foreach (var cell in maze.Cells)
            {
                // Every cell must be reachable from the start, and a null path fails the test.
                Assert.NotNull(PathFinder.FindPath(maze.Cells, maze.StartPoint, cell, -1));
            }
        }
    }

    [Fact]
    public void BuildWorldGrathReadsWallsTriggersAndMissingFloor()
    {
        using (new GameRun())
        {
            // Floor tiles 2 units wide at x and z of 1, 3 and 5, one for each cell of a 3 by 3
            // grid. Cell 4 in the middle gets no floor.
            for (int i = 0; i < 9; i++)
            {
                if (i != 4)
                {
                    Box(i / 3 * 2 + 1, 0, i % 3 * 2 + 1, new Vector3(2, 0.2f, 2));
                }
            }
            // A wall at x 2, z 1 stands between cells 0 and 3. The next one, between cells 1 and
            // 4, is on layer 10.
            Box(2, 0.8f, 1, new Vector3(0.2f, 2, 2));
            Box(2, 0.8f, 3, new Vector3(0.2f, 2, 2)).layer = 10;
            var options = new GameObject("level").AddComponent<WorldOptions>();
            PathFinder.BuildWorldGrath(3, options);

            var cells = options.Cells;
            // Wall 1 of cell 0 and wall 3 of cell 3 face the same collider, so each side reads it
            // as closed.
            Assert.Equal(WallStatuEnum.Close, cells[0].Walls[1]);
            Assert.Equal(WallStatuEnum.Close, cells[3].Walls[3]);
            // The layer 10 collider is read as a trigger rather than a closed wall.
            Assert.Equal(WallStatuEnum.Trigger, cells[1].Walls[1]);
            Assert.Equal(WallStatuEnum.Open, cells[2].Walls[1]);
            Assert.Equal(WallStatuEnum.Open, cells[0].Walls[0]);
            // A cell with no floor under it is closed on all four sides.
            Assert.Equal(new[] { WallStatuEnum.Close, WallStatuEnum.Close, WallStatuEnum.Close, WallStatuEnum.Close }, cells[4].Walls);
            // BuildingProgress ends at 1 once the grid is built.
            Assert.Equal(1f, PathFinder.BuildingProgress);
        }
    }

    [Fact]
    public void EscapeInThePathViewReturnsToTheMainMenu()
    {
        using (var run = new GameRun())
        {
            Player.RegisterScene("path", delegate { new GameObject("path").AddComponent<PathFinder>(); });
            Player.LoadScene("path");
            run.Do("wait 0.1", "key Escape", "wait 0.1");
            Assert.Equal("mainMenu", Application.loadedLevelName);
            Assert.Contains("Play", run.Screen);
        }
    }

    [Fact]
    public void FireFlickersFlashesFadeSoundsArePickedAndTheFrameRateIsKept()
    {
        using (var run = new GameRun())
        {
            var fire = new GameObject("fire");
            // The fire starts at intensity 2. After a second it should lie between 1.6 and 1.99,
            // with the fire moved a little from its place.
            fire.AddComponent<Light>().intensity = 2;
            fire.AddComponent<Fire>();
            var flash = new GameObject("flash");
            var flashLight = flash.AddComponent<Light>();
            var destruct = flash.AddComponent<AutoDestruct>();
            // The flash fades over two seconds: the light's default intensity of 1 is near 0.5
            // after one second, and the object is gone after 2.1.
            destruct.LifeTime = 2;
            destruct.FadeLight = true;
            var sound = new GameObject("sound").AddComponent<AudioSource>();
            var clips = new[] { new AudioClip(), new AudioClip() };
            sound.gameObject.AddComponent<SoundEffectSelector>().SoundEffects = clips;
            new GameObject("fps").AddComponent<FPS>();

            run.Do("wait 1");
            Assert.InRange(fire.light.intensity, 1.6f, 1.99f);
            Assert.InRange(fire.transform.localPosition.magnitude, 0.001f, 0.15f);
            Assert.InRange(flashLight.intensity, 0.45f, 0.55f);
            Assert.Contains(sound.clip, clips);
            Assert.True(sound.isPlaying);
            // The FPS counter should read 30, to two decimal places.
            Assert.Equal(30f, FPS.fpsRate, 2);
            run.Do("wait 1.1");
            // flash == null uses Unity's overloaded comparison, which is true once the object has
            // been destroyed.
            Assert.True(flash == null);
        }
    }
}

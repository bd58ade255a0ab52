using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game in the console host, with its own temporary data folder and the console captured.
/// Restart() is a new start of the program over the same folder.
/// </summary>
public sealed class GameRun : IDisposable
{
    // What the game keeps for the life of the process; a new start begins without it.
    static readonly string[][] ProcessState =
    {
        new[] { "Options", "instance" },
        new[] { "PlayerPrefsFile", "values" },
        new[] { "SoundManager", "inst" },
        new[] { "PluginManagerClass", "inst" },
        new[] { "DalriVex.Center.SGPromo", "OnRewardReceived" },
        new[] { "GameInfo", "Current" },
        new[] { "ShopGUI", "isOpened" },
        new[] { "ShopGUI", "freeKey" },
        new[] { "MessageWindow", "isShow" },
        new[] { "CharacterManager", "CurrentCharacterId" },
    };

    public readonly string DataPath;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console;

    public GameRun()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        console = Console.Out;
        Console.SetOut(output);
        Setup();
    }

    /// <summary>
    /// Registers the host's scenes and prefabs over a clean process state, loading nothing.
    /// </summary>
    public void Setup()
    {
        var game = typeof(Options).Assembly;
        foreach (var entry in ProcessState)
        {
            var field = game.GetType(entry[0]).GetField(entry[1], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            field.SetValue(null, null);
        }
        Host.Setup(DataPath);
    }

    /// <summary>
    /// Starts the program: the main menu, and a second of frames.
    /// </summary>
    public void Restart()
    {
        Setup();
        Player.LoadScene("mainMenu");
        Do("wait 1");
    }

    public void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Player.Execute(command);
        }
    }

    public string Output
    {
        get { return output.ToString(); }
    }

    /// <summary>
    /// What the last frame drew, as the host's show command prints it.
    /// </summary>
    public string Screen
    {
        get { return UnityEngine.IMGUI.GUIDriver.Describe(); }
    }

    public void Dispose()
    {
        Player.Reset();
        Console.SetOut(console);
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }
}

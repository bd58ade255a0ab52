// Starts the game in the console host: the data folder is the first argument, or "save" in the
// current folder; commands come one a line on standard input (see README).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Setup(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save"));
        // As Unity's player does at startup: a new install gets its own options seed.
        UnityEngine.Random.seed = Environment.TickCount;
        Player.LoadScene("mainMenu");
        Player.Run(Console.In);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as a player does: the start's level builder and typed commands; returns what was printed.
public static class Play
{
    public static string Run(string level, params string[] commands)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            if (level != null) Program.Start(level);
            foreach (string command in commands) Program.Execute(command);
        }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    // A fresh engine, random numbers as at a fresh start, and an empty save folder (set before anything saves).
    public static void Reset()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        EngineHost.Reset();
        UnityEngine.Random.seed = 0;
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
}

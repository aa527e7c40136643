/*
 * Runs the console host in-process for the tests and returns whatever each call printed. Every
 * helper goes through Capture, and Press, Open and Board are built on Run and Screen.
 */
using System;
using System.IO;
using System.Linq;
using MadLevelManager;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the console host in-process and returns what it printed.</summary>
static class Game
{
    /// <summary>A first start: no saved profile.</summary>
    public static string Start()
    {
        // Clears the saved profile, so the host starts as on a first launch.
        MadLevelProfile.Reset();
        return Capture(Host.Start);
    }

    public static string Run(params string[] lines) => Capture(() => Array.ForEach(lines, Host.Run));

    public static string Press(int i, int j) => Run("GameScript Zmienindexi " + i, "GameScript Zmienindexj " + j);

    /// <summary>Opens a level past its group's animation.</summary>
    public static string Open(string level) => Run("LevelControl LoadLevelByName " + level, "LevelControl Back");

    public static string Screen() => Capture(Host.Print);

    /// <summary>
    /// Keeps only the non-blank trimmed lines made entirely of '#', '.' and '-', and joins them
    /// with '/', so a 4x4 board reads like "###./.#../..../....".
    /// </summary>
    public static string Board() => string.Join("/", Screen().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l.All(c => "#.-".Contains(c))));

    public static GameObject Find(string name) => Engine.objects.First(o => o.name == name);

    static string Capture(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Only the action's output is captured, and finally restores the previous writer even if
        // the action throws.
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game on a fresh save folder, as a player would find it, and plays the launch
/// recipes found by playing.
/// </summary>
public static class Game
{
    static readonly List<string> folders = new List<string>();

    public static string Folder { get; private set; }

    const int Seed = 1;

    /// <summary>A new start on a new folder, with saves written first as "Key=value" pairs.</summary>
    public static void Start(params string[] saves)
    {
        Folder = Path.Combine(Path.GetTempPath(), "bounce-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        folders.Add(Folder);
        if (saves.Length > 0)
        {
            string json = "{" + string.Join(",", saves.Select(s => s.Split('=')).Select(p => "\"" + p[0] + "\":" + p[1])) + "}";
            File.WriteAllText(Path.Combine(Folder, "PlayerPrefs.json"), json);
        }
        Restart();
    }

    /// <summary>The game closed and opened again on the same folder.</summary>
    public static void Restart()
    {
        UnityEngine.Random.InitState(Seed);
        Program.Start(Folder);
    }

    /// <summary>Past the splash, in the menu, with the given saves (the tutorial already done).</summary>
    public static void Menu(params string[] saves)
    {
        Start(saves.Prepend("FirstBounce=1").ToArray());
        Engine.Run(2);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step(Engine.FrameTime);
    }

    public static void Until(Func<bool> condition, float seconds = 10)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Engine.Step(Engine.FrameTime);
        if (!condition()) throw new TimeoutException("the game never got there");
    }

    /// <summary>From the menu: the first tap starts the game, then the top of the next bounce.</summary>
    public static void Top()
    {
        if (!GameManager.Instance.gameStarted)
        {
            Player.Do("down");
            Player.Do("up");
        }
        Until(() => Bouncee.Instance.velY > 0);
        Until(() => Bouncee.Instance.velY <= 0);
    }

    /// <summary>A charge of holdFrames, pressed waitFrames after the top of a bounce: 0 and 63
    /// launch Perfect at bounce levels 1 to 3.</summary>
    public static void Launch(int waitFrames = 0, int holdFrames = 63)
    {
        Top();
        Frames(waitFrames);
        Player.Do("down");
        Frames(holdFrames);
        Player.Do("up");
    }

    /// <summary>A Perfect launch, then the flight and the counted game-over screen.</summary>
    public static void Fly()
    {
        Launch();
        Until(() => GameManager.Instance.isShowingRetry, 20);
    }

    public static int Saved(string key) => PlayerPrefs.GetInt(key);

    public static void DeleteFolders()
    {
        foreach (string folder in folders)
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
        folders.Clear();
    }
}

/// <summary>Each test runs alone on the engine's shared state and removes its save folders.</summary>
public abstract class GameTest : IDisposable
{
    public void Dispose() => Game.DeleteFolders();
}

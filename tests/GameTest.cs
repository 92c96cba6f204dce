using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test begins on a fresh engine with its own empty data folder; the logged errors are collected.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Errors = new List<string>();

    protected GameTest()
    {
        Debug.PrintToConsole = false;
        Engine.Reset();
        PlayFab.PlayFabServer.Reset();
        Facebook.Unity.FB.ResetForTest();
        // The device's own resolution, which the game reads once a process.
        ResolutionSetter.nativeResolution = default(Resolution);
        Application.persistentDataPath = DataFolder;
        PlayerPrefs.Reload();
        // A new player has touched no piece: the hint's cache of the last touch outlives a test, as statics do.
        CubeTouchHint.LastTimeHint = DateTime.FromFileTime(0);
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
    }

    /// <summary>Starts the game as the player does, in this test's data folder; a second call is a restart.</summary>
    protected void StartGame()
    {
        Player.Program.Start(DataFolder);
        Application.logMessageReceived += OnLog;
    }

    /// <summary>Steps frames until the condition holds, with short pauses in real time (up to 20 s): saves, web replies
    /// and unlock hints are made on worker threads.</summary>
    protected static bool WaitFor(Func<bool> condition)
    {
        var until = DateTime.UtcNow.AddSeconds(20);
        while (!condition() && DateTime.UtcNow < until && !Engine.QuitRequested)
        {
            Thread.Sleep(1);
            Engine.Step(1);
        }
        return condition();
    }

    /// <summary>Steps frames until the scene is active and the loader's black overlay, which takes the clicks, is down.</summary>
    protected static bool Settled(string scene)
    {
        return Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene && GameObject.Find("PermanentContainer/LevelLoader/black") == null);
    }

    /// <summary>Quits the game as the player's quit does (it waits for the save), and starts again.</summary>
    protected void Restart()
    {
        Player.Commands.Quit();
        StartGame();
        Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != Player.Scenes.Boot));
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}

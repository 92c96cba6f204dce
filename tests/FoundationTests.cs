using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.Persist;
using Levels;
using PridaVia;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Jobs 1, 2, 4, 5 and 31: the start, progress on the device, messages for the next scene, language, logging.</summary>
public class FoundationTests : GameTest
{
    static string Active { get { return SceneManager.GetActiveScene().name; } }
    static PersistData Persist { get { return Singleton<PersistData, DontDestroyOnLoad>.Instance; } }

    static bool Shown(string scene) { return Active == scene && !Singleton<LevelLoader, DontDestroyOnLoad>.Instance.black.IsActive(); }

    static void GoTo(string scene)
    {
        Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(scene);
        Assert.True(Engine.RunUntil(() => Shown(scene)));
    }

    [Fact]
    public void FirstStartGoesToTheTutorialAndAStartAfterItToTheMenu()
    {
        StartGame();
        Assert.True(Engine.RunUntil(() => Shown(Player.Scenes.Tutorial)));
        Persist.Set("tutorialDoneKey", 1);
        GoTo(Player.Scenes.Menu);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PermanentContainer>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PersistData>());

        Restart();
        Assert.True(Engine.RunUntil(() => Shown(Player.Scenes.Menu)));
        Assert.Equal(1, PlayerPrefs.GetInt("firststart"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ProgressIsKeptAcrossARestartAndSubscribersHearTheSource()
    {
        StartGame();
        Engine.RunUntil(() => Shown(Player.Scenes.Tutorial));
        var heard = new List<Source>();
        Persist.Subscribe(s => heard.Add(s), "coins");
        Persist.Set("coins", 12);
        Persist.Increment("coins", 3);
        Assert.Equal(new[] { Source.UserChange, Source.UserChange }, heard);

        Engine.SendApplicationMessage("OnApplicationPause", false);
        Assert.True(WaitFor(() => SyleMex.DataStore.Instance.GetString(DataStoreConnector.key).Contains("coins")));
        StartGame();
        Assert.Equal(15, Persist.Get<int>("coins"));
    }

    [Fact]
    public void AMessageWaitsForItsSceneAndIsDeliveredOnceByGroupAndPriority()
    {
        StartGame();
        Engine.RunUntil(() => Shown(Player.Scenes.Tutorial));
        var loader = Singleton<LevelLoader, DontDestroyOnLoad>.Instance;
        loader.AddMessage(Player.Scenes.Menu, "BONUS_UPDATE", 1, "hint", 4);
        loader.AddMessage(Player.Scenes.Menu, "TRICK_AVAILABLE", 2, "hint", 3);
        loader.AddMessage(Player.Scenes.Menu, "GESTURE_UNLOCKED", 3, "hint", 5);
        loader.AddMessage(Player.Scenes.Menu, "OTHER", 4);
        var received = new List<string>();
        Action<Transform> receiver = root =>
        {
            var go = Player.Scenes.MakeInactive("messages", root);
            var processor = go.AddComponent<LevelMessageProccessor>();
            processor.proccesses = new[] { "BONUS_UPDATE", "TRICK_AVAILABLE", "GESTURE_UNLOCKED", "OTHER" }
                .Select(m => { var p = new MessageProccess { message = m }; p.onReceived.AddListener(v => received.Add(m + v)); return p; }).ToArray();
            go.SetActive(true);
        };
        receiver(null);
        Assert.Empty(received);

        GoTo(Player.Scenes.Menu);
        receiver(null);
        Assert.Equal(new[] { "GESTURE_UNLOCKED3", "OTHER4" }, received);

        GoTo(Player.Scenes.Tutorial);
        GoTo(Player.Scenes.Menu);
        receiver(null);
        Assert.Equal(2, received.Count);
    }

    [Fact]
    public void TextsShowInTheChosenLanguageAndTheChoiceIsKept()
    {
        StartGame();
        var text = new GameObject("label").AddComponent<TextMeshProUGUI>();
        LanguageManager.SetText(text, "Unlock gesture {0}|42");
        var english = text.text;
        Assert.Contains("42", english);
        LanguageManager.SetLangCode("cs");
        Engine.Step(1);
        Assert.Contains("42", text.text);
        Assert.NotEqual(english, text.text);

        StartGame();
        Assert.Equal("cs", LanguageManager.langCode);
    }

    [Fact]
    public void LogsCarryTheirTagWarningsFollowTheSettingsAndErrorsAlwaysPass()
    {
        var logged = new List<(string, LogType)>();
        Application.logMessageReceived += (m, s, t) => logged.Add((m, t));
        CLogger.Log<LevelLoader>("hello");
        CLogger.LogWarning<LevelLoader>("allowed");
        CLogger.LogWarning<PersistData>("filtered");
        CLogger.LogError<PersistData>("broken");
        Assert.Contains(("#LevelLoader#hello", LogType.Log), logged);
        Assert.Contains(("#LevelLoader#allowed", LogType.Warning), logged);
        Assert.DoesNotContain(logged, l => l.Item1.Contains("filtered"));
        Assert.Contains(("#PersistData#broken", LogType.Error), logged);
    }
}

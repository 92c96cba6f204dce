/*
 * Runs the game end to end through the GameTest base: each test starts the game, then drives scene
 * loads through the shared LevelLoader singleton and waits on Engine.RunUntil until the target
 * scene is ready. Persisted values go through the PersistData singleton, whose saved state
 * outlives a restart. StartGame must come before any scene or persistence call, since the
 * singletons only exist once the game runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.Persist;
using Confirmator;
using Levels;
using PridaVia;
using SkillVisualiser;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Jobs 1, 2, 4, 5 and 31: the start, progress on the device, messages for the next scene, language, logging.</summary>
public class FoundationTests : GameTest
{
    /// <summary>
    /// Both properties look the singleton up on every access, so after Restart or StartGame they
    /// resolve to the current instance.
    /// </summary>
    static string Active { get { return SceneManager.GetActiveScene().name; } }
    static PersistData Persist { get { return Singleton<PersistData, DontDestroyOnLoad>.Instance; } }

    /// <summary>
    /// A scene counts as shown only when its name matches and the loader's black object is
    /// inactive, so a scene still behind the cover is not yet treated as ready.
    /// </summary>
    static bool Shown(string scene) { return Active == scene && !Singleton<LevelLoader, DontDestroyOnLoad>.Instance.black.IsActive(); }

    static void GoTo(string scene)
    {
        Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(scene);
        // A load that RunUntil reports as unfinished fails the test here instead of letting later
        // asserts run against the wrong scene.
        Assert.True(Engine.RunUntil(() => Shown(scene)));
    }

    [Fact]
    public void FirstStartGoesToTheTutorialAndAStartAfterItToTheMenu()
    {
        StartGame();
        Assert.True(Engine.RunUntil(() => Shown(Player.Scenes.Tutorial)));
        // The tutorial flag is set before leaving, so the restart below skips the tutorial and
        // opens the menu.
        Persist.Set("tutorialDoneKey", 1);
        GoTo(Player.Scenes.Menu);
        // Exactly one of each after a scene change shows that loading does not duplicate the
        // carried-over objects.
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
        // Set and Increment each notify the subscriber once, both as UserChange, leaving 12 + 3 =
        // 15.
        Assert.Equal(new[] { Source.UserChange, Source.UserChange }, heard);

        // A pause with false triggers the save, and WaitFor polls until the stored string under
        // the connector's key holds the value.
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
        // The menu's receiver: a bonus to upgrade opens the towers, a new gesture or trick is highlighted in the tree.
        loader.AddMessage(Player.Scenes.Menu, "BONUS_UPDATE", -1, "hint", 4);
        // Both messages share the group "hint", so only the higher priority one, BONUS_UPDATE at
        // 4, is delivered and the menu opens on the towers with no gesture highlighted.
        loader.AddMessage(Player.Scenes.Menu, "TRICK_AVAILABLE", 87, "hint", 3);
        GoTo(Player.Scenes.Menu);
        Assert.Equal("tower", UnityEngine.Object.FindObjectOfType<MenuOperations>().viewName);
        Assert.Equal(0, GameObject.Find("Menu").GetComponentInChildren<UISkillVisualiser>(true).gestureToHighlight);

        GoTo(Player.Scenes.Tutorial);
        loader.AddMessage(Player.Scenes.Menu, "TRICK_AVAILABLE", 87, "hint", 3);
        // Here GESTURE_UNLOCKED at 5 beats TRICK_AVAILABLE at 3, so gesture 83 is highlighted and
        // the view stays home.
        loader.AddMessage(Player.Scenes.Menu, "GESTURE_UNLOCKED", 83, "hint", 5);
        GoTo(Player.Scenes.Menu);
        Assert.Equal("home", UnityEngine.Object.FindObjectOfType<MenuOperations>().viewName);
        Assert.Equal(83, GameObject.Find("Menu").GetComponentInChildren<UISkillVisualiser>(true).gestureToHighlight);

        GoTo(Player.Scenes.Tutorial);
        // No message is queued this time, so the highlight goes back to 0, showing each message
        // was consumed on delivery.
        GoTo(Player.Scenes.Menu);
        Assert.Equal(0, GameObject.Find("Menu").GetComponentInChildren<UISkillVisualiser>(true).gestureToHighlight);
    }

    [Fact]
    public void TextsShowInTheChosenLanguageAndTheChoiceIsKept()
    {
        StartGame();
        Engine.RunUntil(() => Shown(Player.Scenes.Tutorial));
        Persist.Set("tutorialDoneKey", 1);
        GoTo(Player.Scenes.Menu);
        const string friends = "Menu/Server/ServerButtons/Friends/label";
        Assert.Equal("Friends", GameObject.Find(friends).GetComponent<TMP_Text>().text);
        // The part after the bar fills the {0} slot, so the header must contain 42 in every
        // language.
        ConfirmationManager.instance.Info("Unlock gesture {0}|42", "", "Ok");
        var header = ConfirmationManager.instance.header;
        var english = header.text;
        Assert.Contains("42", english);

        // An index past the dropdown's options is held at its last one, Czech.
        Player.Commands.Set("Menu/Settings/Language", "5");
        Assert.Equal("Přátelé", GameObject.Find(friends).GetComponent<TMP_Text>().text);
        Assert.Contains("42", header.text);
        // The open dialog's header is retranslated in place when the language changes.
        Assert.NotEqual(english, header.text);

        Restart();
        // The chosen language is restored on restart before the menu shows it.
        Assert.Equal("cs", LanguageManager.langCode);
        // One step gives the scene's texts the chance to take the restored language.
        Engine.Step(1);
        Assert.Equal("Přátelé", GameObject.Find(friends).GetComponent<TMP_Text>().text);
        // A language the table lacks falls back to English, which is kept.
        GameObject.Find("Menu/Settings/Language").GetComponent<LanguageManagerSelectConnector>().setLanguage("German");
        Assert.Equal("Friends", GameObject.Find(friends).GetComponent<TMP_Text>().text);
        Assert.Equal("en", PlayerPrefs.GetString("language"));

        // A translated text set empty shows nothing.
        var plain = new GameObject("plain").AddComponent<TranslatedText>();
        plain.text = "Friends";
        // Clearing after a non-empty value must blank the text, not keep the earlier one.
        plain.text = string.Empty;
        Assert.Equal(string.Empty, plain.text);
    }

    [Fact]
    public void LogsCarryTheirTagWarningsFollowTheSettingsAndErrorsAlwaysPass()
    {
        var logged = new List<(string, LogType)>();
        Application.logMessageReceived += (m, s, t) => logged.Add((m, t));
        CLogger.Log<LevelLoader>("hello");
        CLogger.LogWarning<LevelLoader>("allowed");
        // Warnings pass or drop by their tag's settings, so the PersistData one is dropped while
        // LevelLoader's is kept; the error at the next line passes regardless.
        CLogger.LogWarning<PersistData>("filtered");
        CLogger.LogError<PersistData>("broken");
        // Each message arrives prefixed with its type name between hash marks.
        Assert.Contains(("#LevelLoader#hello", LogType.Log), logged);
        Assert.Contains(("#LevelLoader#allowed", LogType.Warning), logged);
        Assert.DoesNotContain(logged, l => l.Item1.Contains("filtered"));
        Assert.Contains(("#PersistData#broken", LogType.Error), logged);
    }
}

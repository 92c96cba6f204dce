/*
 * Drives the running game through scripted scenarios and checks what can be seen afterwards:
 * settings that survive a restart, the confirmation dialog queue, popup navigation, audio cues and
 * music blending, particle and storm effects, and the tween and text animation components. Each
 * test either starts the game with StartGame or builds bare GameObjects. It then advances time
 * with Engine.Run in seconds or Engine.Step in frames, and waits with Engine.RunUntil, whose
 * result is asserted true so that a condition never met fails the test. UI is pressed and set
 * through Commands by hierarchy path, so renaming scene objects breaks these tests. State that
 * carries across a restart lives in persisted data and player prefs.
 */
using System.Linq;
using Beldera.Persist;
using Beldera.UI;
using Confirmator;
using Gesturator;
using Levels;
using Player;
using Popup;
using Quality;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValueAnimator;
using Xunit;

/// <summary>
/// Each test leaves screen resolution and console output as it found them, so the tests that follow
/// start from the device's own state.
/// </summary>
public class AreaBTests : GameTest
{
    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so a wrong path surfaces here
    /// as a NullReferenceException.
    /// </summary>
    static Slider SliderAt(string path) { return GameObject.Find(path).GetComponent<Slider>(); }

    [Fact]
    public void SettingsAreStoredAppliedAndKeptAfterRestart()
    {
        int width = Screen.width, height = Screen.height;
        StartGame();
        PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
        Restart();
        // The settings are only touched once the black loading cover is gone.
        Assert.True(Engine.RunUntil(() => !LevelLoader.Instance.black.IsActive()));
        Commands.Set("Menu/Settings/PadSize", "1.5");
        Commands.Set("Menu/Settings/MusicVolume", "-20");
        Commands.Set("Menu/Settings/Quality", "0");
        Commands.Set("Menu/Settings/Resolution", "720");
        // The resolution only changes on the apply button; setting the value alone is not enough.
        Commands.Click("Menu/Settings/ApplyResolution");
        // A second of running lets the applied settings reach the mixer, quality manager and
        // screen.
        Engine.Run(1f);
        float volume;
        // GetFloat reads the mixer's exposed "musicVolume" parameter and returns false if it is
        // not exposed, which fails the assert.
        Assert.True(GameObject.Find("Menu/Music").GetComponent<AudioSource>().outputAudioMixerGroup.audioMixer.GetFloat("musicVolume", out volume));
        Assert.Equal(-20f, volume, 3);
        Assert.Equal(QualityManager.Mode.LOW, QualityManager.Quality);
        Assert.Equal(720, Screen.width);
        // The viewer shows width and height as "720x" plus the current height, so the height is
        // whatever the resize left.
        Assert.Equal("720x" + Screen.height, GameObject.Find("Menu/Settings/ResolutionViewer").GetComponent<TMPro.TMP_Text>().text);

        // The next start is on the device's own resolution until the menu sets the kept one.
        Screen.SetResolution(width, height, true);
        Restart();
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        Assert.Equal(1.5f, SliderAt("Menu/Settings/PadSize").value, 3);
        Assert.Equal(-20f, SliderAt("Menu/Settings/MusicVolume").value, 3);
        Assert.True(GameObject.Find("Menu/Music").GetComponent<AudioSource>().outputAudioMixerGroup.audioMixer.GetFloat("musicVolume", out volume));
        Assert.Equal(-20f, volume, 3);
        Assert.Equal(0, GameObject.Find("Menu/Settings/Quality").GetComponent<TMPro.TMP_Dropdown>().value);
        Assert.Equal(720, Screen.width);
        Screen.SetResolution(width, height, true);
        Assert.True(Engine.RunUntil(() => !LevelLoader.Instance.black.IsActive()));
        LevelLoader.Instance.loadLevel(Scenes.Tutorial);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Tutorial));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GesturatorScaler>());
        // The pad scale in a freshly loaded tutorial comes from the PadSize stored through the
        // menu, 1.5 here.
        Assert.Equal(1.5f, UnityEngine.Object.FindObjectOfType<GesturatorScaler>().transform.localScale.x, 3);
        // Past its first frame the pad still follows the stored size, and a size set on it resizes the pad's points.
        Engine.Step(2);
        var scaler = UnityEngine.Object.FindObjectOfType<GesturatorScaler>();
        var pad = Level.Instance.gesturator;
        SyleMex.DataStore.Instance.SetFloat(GesturatorScaler.GesutatorSizeKey, 2f);
        Assert.Equal(2f, scaler.transform.localScale.x, 3);
        scaler.SetSize(1f);
        // After SetSize(1) the big point radius equals pointSize times gesturatorSize.
        Assert.Equal(pad.pointSize * pad.gesturatorSize, pad.bigPointRadius, 3);
    }

    [Fact]
    public void DialogsQueueOneAtATimeAndRunTheirActions()
    {
        StartGame();
        Assert.True(Settled(Scenes.Tutorial));
        var manager = ConfirmationManager.instance;
        string log = "";
        manager.Confirm("Quit?", "Leave the run?", "No", "Yes", () => log += "yes ", () => log += "no ");
        manager.Info("Saved", "Progress saved", "OK");
        // The tower's pause menu asks through its Confirm before leaving the run.
        Commands.Click("Pause");
        Commands.Click("Exit");
        // Half a second lets the first queued dialog open; the pause menu's Exit joins the queue
        // behind the other two.
        Engine.Run(0.5f);
        Assert.Equal("Quit?", manager.header.text);
        Assert.True(manager.cancel.gameObject.activeSelf);

        // A second tap on the fading dialog runs nothing more.
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/cancel");
        // The double tap must leave the log at a single "no ", so the closing dialog ignores a
        // second press.
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/cancel");
        Assert.True(Engine.RunUntil(() => manager.header.text == "Saved" && manager.overlay.gameObject.activeSelf));
        Assert.False(manager.cancel.gameObject.activeSelf);
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/ok");
        // The Exit question from the pause menu comes last, after the info dialog is dismissed
        // with ok.
        Assert.True(Engine.RunUntil(() => manager.header.text == "Exit" && manager.overlay.gameObject.activeSelf));
        Assert.True(manager.cancel.gameObject.activeSelf);
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/confirm");
        // Confirming Exit leaves the run: the manager goes idle and the menu scene loads.
        Assert.True(Engine.RunUntil(() => !manager.isActive && SceneManager.GetActiveScene().name == Scenes.Menu));
        Assert.Equal("no ", log);
        // Closed, the dialog is neither shown nor pressed.
        Assert.DoesNotContain("header: Exit", Commands.Texts());
        // Commands.Click throws InvalidOperationException when the target button is hidden.
        Assert.Throws<System.InvalidOperationException>(() => Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/ok"));
    }

    // The menu with its server buttons, on a device whose tutorial is done.
    const string ServerButtons = "Menu/Server/ServerButtons/";
    /// <summary>
    /// The persisted store is written to PlayerPrefs before the game starts, so it loads with the
    /// tutorial done and settles in the menu.
    /// </summary>
    void StartInMenu()
    {
        PlayerPrefs.SetString(Beldera.Persist.DataStoreConnector.key, "{\"tutorialDoneKey\":1}");
        StartGame();
        Assert.True(Settled(Scenes.Menu));
    }

    [Fact]
    public void PopupShowsAListUnderItsHeaderAndGoesBackOnEscape()
    {
        StartInMenu();
        var popup = PopupWindow.instance;
        Commands.Click(ServerButtons + "Profile");
        // Half a second lets the opening animation finish; isAnimating is false once it does.
        Engine.Run(0.5f);
        Assert.True(PopupWindow.isActive);
        Assert.False(PopupWindow.isAnimating);
        var profile = Object.FindObjectOfType<UIStatsWindow>();
        string header = popup.headerText.text;
        // Achievements opens on top of the profile: the header changes, the back button appears
        // and the profile is hidden, with no frame stepped.
        Commands.Click(ServerButtons + "Achievements");
        Assert.Equal("Achievements", popup.headerText.text);
        Assert.True(popup.backButton.gameObject.activeSelf);
        Assert.False(profile.gameObject.activeSelf);
        var list = Object.FindObjectOfType<Beldera.Gameserver.AchievementsViewer>().viewer;
        var dressed = list.GetItemContains("Dressed", 0);
        Assert.Equal(new[] { "Dressed up", "Wear a full outfit" }, dressed.texts.Select(t => t.text));
        Assert.Equal(Color.gray, dressed.colors[0].color);
        list.AutoResize();
        // AutoResize sizes the content to its items, 640 with the stock achievements, and to 0
        // once Empty has removed them all.
        Assert.Equal(640f, list.content.sizeDelta.y);
        list.Empty();
        list.AutoResize();
        Assert.Equal(0f, list.content.sizeDelta.y);
        Assert.Null(list.GetItemContains("Dressed", 0));

        // Escape goes back while the popup is shown, then closes it.
        Commands.Run(new[] { "key", "Escape" });
        Assert.Equal(header, popup.headerText.text);
        Assert.True(profile.gameObject.activeSelf);
        Commands.Run(new[] { "key", "Escape" });
        Engine.Run(0.5f);
        Assert.False(PopupWindow.isActive);
        Assert.False(popup.window.gameObject.activeSelf);
    }

    [Fact]
    public void Job30_TheTowerPlaysItsTrackStepsAndANewFloorOnTheBeat_AlsoAfterTheTrackAndTheSceneChange()
    {
        // Audio playback is checked through console lines of the form "[audio] name", so
        // Console.Out is swapped for a writer and restored in finally.
        var printed = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(printed);
        try
        {
            // A piece touched lately: no hint stops the run (and the beat with it) once the tutorial is done.
            CubeTouchHint.LastTimeHint = System.DateTime.Now;
            StartGame();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Tutorial && Level.Exists));
            Assert.Contains("[audio] music/tower\n", printed.ToString());
            Player.Swipe.Run("3");
            Engine.Run(2f);
            Assert.Contains("[audio] footStep\n", printed.ToString());

            // First throws if the sound setup has no "floor" entry.
            var floor = SoundEffectPlayer.Instance.setup.list.First(e => e.key == "floor");
            foreach (var track in new[] { 0, 1 })
            {
                BlendingMusic.Instance.SwitchToId(track);
                Engine.Run(1.5f);
                floor.source.Stop();
                Level.Instance.terrain.moveTerrainUp();
                Engine.Step(1);
                // The floor sound is not played on the frame the floor rises; it waits for the
                // beat and must start within one second on both tracks.
                Assert.False(floor.source.isPlaying);
                Assert.True(Engine.RunUntil(() => floor.source.isPlaying, 1f));
                // Once played, the entry is gone from the waiting list.
                Assert.DoesNotContain(floor, SoundEffectPlayer.Instance.waiting);
            }

            // The output length is recorded so the menu music check only looks at what was printed
            // after this point.
            int left = printed.ToString().Length;
            Levels.LevelLoader.Instance.loadLevel(Scenes.Menu);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Menu));
            Assert.Contains("[audio] music/menu\n", printed.ToString().Substring(left));
            // The tower's BlendingMusic is gone within two seconds of reaching the menu, so the
            // return trip must build a new one.
            Assert.True(Engine.RunUntil(() => BlendingMusic.Instance == null, 2f));
            Assert.True(Engine.RunUntil(() => !Levels.LevelLoader.Instance.black.IsActive()));
            Levels.LevelLoader.Instance.loadLevel(Scenes.Tutorial);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Tutorial && Level.Exists));
            Engine.Run(1f);
            int at = printed.ToString().Length;
            Player.Swipe.Run("3");
            Engine.Run(2f);
            Assert.Contains("[audio] footStep\n", printed.ToString().Substring(at));
            Assert.Empty(Errors);
        }
        finally
        {
            System.Console.SetOut(console);
        }
    }

    [Fact]
    public void Job30_AKeyWithAStrengthEmitsItsNamesParticles_TheMusicBlendsForTheBlendTime_SilenceMetersZero()
    {
        // Setting the hint time to now keeps the touch hint from stopping the run.
        CubeTouchHint.LastTimeHint = System.DateTime.Now;
        StartGame();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Tutorial && Level.Exists));
        Engine.Run(1.5f);
        var handler = Level.Instance.player.GetComponent<SoundEffectHandler>();
        var particles = Scenes.Make("Dust", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // One link ties the "handStep" sound to the dust particles with amount 2.
        handler.particlesBySound = new[] { new SoundEffectHandler.ParticleLink { particles = particles, amount = 2, sound = "handStep" } };
        handler.Play("handStep;1");
        handler.Play("handStep;speed");
        // Both plays match the link, the one with a number and the one with "speed", and two plays
        // of amount 2 give 4 particles.
        Assert.Equal(4, particles.emittedCount);

        var music = BlendingMusic.Instance;
        var sources = music.GetComponents<AudioSource>();
        music.pitchChangeDuration = 3f;
        music.SwitchToId(1);
        Engine.Run(1.5f);
        // After 1.5 s the switch to track 1 has finished blending, and only one source is left
        // enabled.
        Assert.Single(sources, s => s.enabled);
        // Two switches at once with no blend time: the track they leave fades out at the next switch.
        music.blendDuration = 0f;
        music.SwitchToId(2);
        music.SwitchToId(0);
        Engine.Step(2);
        music.blendDuration = 1f;
        music.SwitchToId(1);
        Engine.Run(0.5f);
        // Half a second into a one second blend, a source playing "music/tower" is already above
        // 0.3 volume.
        Assert.Contains(sources, s => s.enabled && s.clip.name == "music/tower" && s.volume > 0.3f);

        var meter = Scenes.Make("Meter", null, typeof(SoundInfo)).GetComponent<SoundInfo>();
        Engine.Step(1);
        // A SoundInfo with nothing playing reads volume 0 after its first frame.
        Assert.Equal(0f, meter.volume);
    }

    [Fact]
    public void AStormFadeOutEndsClear_AndASpawnerShownAgainKeepsRunning()
    {
        // The strip is an inactive template; StormFade is expected to build count copies of it as
        // children.
        var strip = Scenes.MakeInactive("Strip", null);
        strip.AddComponent<StormFadePart>();
        var fade = Scenes.Make("Storm", null, typeof(StormFade)).GetComponent<StormFade>();
        fade.part = strip;
        fade.count = 6;
        fade.fadeOut = true;
        Engine.Run(1.5f);
        // The true argument also includes inactive parts, so every copy must end fully
        // transparent.
        Assert.All(fade.GetComponentsInChildren<StormFadePart>(true), p => Assert.Equal(0f, p.color.a));

        var spawner = Scenes.Make("Clouds", null, typeof(Spawner)).GetComponent<Spawner>();
        spawner.objects = new Transform[0];
        spawner.rate = 100;
        // Hiding and showing the spawner with an empty object list and a high rate must still
        // leave it active after ten seconds.
        spawner.hide();
        Engine.Step(1);
        spawner.show();
        Engine.Run(10.5f);
        Assert.True(spawner.gameObject.activeSelf);
    }

    [Fact]
    public void TweenFiresItsActionOnceAtItsTimeAndEndsOnTheCurveEnd()
    {
        var animator = ValAnimator.GetDefault();
        var a = new GameObject("a").transform;
        var b = new GameObject("b").transform;
        int half = 0, end = 0, now = 0;
        // Here 0.5 is the action time within the 1 s tween, so the action fires between 0.4 s and
        // 0.6 s and only once; the tween runs on real time with EaseIn.
        animator.addAnimation(a, new Scale(Vector3.one * 3), 1f, () => half++, 0.5f, AnimatorCurve.EaseIn, ValueAnimator.TimeType.RealTime);
        // With no time given, this action fires at the end, between 0.6 s and 1.1 s.
        animator.addAnimation(b, new LocalPostion(Vector3.right * 10), 1f, () => end++);
        Engine.Run(0.4f);
        Assert.InRange(a.localScale.x, 1.2f, 1.6f);
        Assert.Equal(0, half);
        Engine.Run(0.2f);
        Assert.Equal(1, half);
        Assert.Equal(0, end);
        Engine.Run(0.5f);
        Assert.Equal(1, half);
        Assert.Equal(1, end);
        // Both tweens end exactly on their targets, not short of them.
        Assert.Equal(3f, a.localScale.x, 3);
        Assert.Equal(10f, b.localPosition.x, 3);

        // A zero-length tween completes within two frames, snapping the scale and firing its
        // action once.
        animator.addAnimation(a, new Scale(Vector3.one), 0, () => now++);
        Engine.Step(2);
        Assert.Equal(1, now);
        Assert.Equal(1f, a.localScale.x, 3);

        // A tween added by a running tween's action keeps its curve and is scaled once.
        animator.speedScale = 2;
        animator.addAnimation(a, new Scale(Vector3.one * 2), 0.1f, () => animator.addAnimation(b, new LocalPostion(Vector3.zero), 0.5f, null, 0, AnimatorCurve.EaseOut));
        Engine.Run(0.7f);
        // b starts at 10 from the earlier tween, so a position between 2.5 and 3.5 after 0.7 s
        // means the chained EaseOut tween is still part way along its curve.
        Assert.InRange(b.localPosition.x, 2.5f, 3.5f);

        // An animation's init value is applied before it runs.
        var label = new GameObject("label").AddComponent<TMPro.TextMeshProUGUI>();
        var size = new AnimationValue { attribute = ValueAnimator.Attribute.TMPFontSize, number = 12 };
        // Invoke applies initValue on the spot, so the font size is 12 with no frame stepped.
        new ValAnimation { target = label.transform, callback = new UnityEngine.Events.UnityEvent(), initValue = size, value = size }.Invoke(animator);
        Assert.Equal(12f, label.fontSize);
    }

    [Fact]
    public void AnimatedTextPlaysItsQueuedChangesOneAtATime_AnAggressiveMemberTakesItsGroup()
    {
        var gui = new GameObject("gui");
        // The object is inactive while the id is set, so the id is already in place when Awake and
        // OnEnable run on activation.
        gui.SetActive(false);
        gui.AddComponent<ValAnimator>().id = "gui";
        gui.SetActive(true);
        var label = new GameObject("label");
        label.AddComponent<TMPro.TextMeshProUGUI>();
        var shown = label.AddComponent<GuiUpdatableTextAnimated>();
        Engine.Step(1);
        // Show, hide and show again are queued and played in turn.
        shown.showText("A", MessagePriority.Overwrite);
        shown.hideText(true);
        shown.showText("B", MessagePriority.Overwrite);
        // The hide ends as its fade ends; the show after it still runs at its end.
        Engine.Run(1.1f);
        // At 1.1 s the hide's fade has ended and the queued show of "B" is still running.
        Assert.True(shown.animating);

        var older = new GameObject("older");
        // Both members stay inactive until their group name and mode are set, so OnEnable sees the
        // final values.
        older.SetActive(false);
        older.AddComponent<OnlyOneActive>().groupName = "offer";
        var newer = new GameObject("newer");
        newer.SetActive(false);
        var taker = newer.AddComponent<OnlyOneActive>();
        taker.groupName = "offer";
        taker.agresiveMode = true;
        older.SetActive(true);
        // Activating the aggressive member after the other one switches the older member off, and
        // the group still reports itself active.
        newer.SetActive(true);
        Assert.False(older.activeSelf);
        Assert.True(OnlyOneActive.IsActive("offer"));
        newer.SetActive(false);
    }

    [Fact]
    public void NewTweenOfTheSameTypeReplacesTheRunningOne()
    {
        var animator = ValAnimator.GetDefault();
        var t = new GameObject("t").transform;
        bool firstDone = false;
        animator.addAnimation(t, new Scale(Vector3.one * 3), 1f, () => firstDone = true);
        animator.addAnimation(t, new LocalPostion(Vector3.right * 4), 1f);
        Engine.Run(0.5f);
        // A new Scale tween on the same transform replaces the running one, whose action then
        // never runs; the position tween of another type runs on to 4.
        animator.addAnimation(t, new Scale(Vector3.zero), 0.5f);
        Engine.Run(1f);
        Assert.False(firstDone);
        Assert.Equal(0f, t.localScale.x, 3);
        Assert.Equal(4f, t.localPosition.x, 3);
    }

    [Fact]
    public void PopupStackKeepsChainedWindowsAndAFreshPopupClearsThem()
    {
        StartInMenu();
        var popup = PopupWindow.instance;
        Commands.Click(ServerButtons + "Profile");
        Commands.Click(ServerButtons + "Achievements");
        Engine.Step(1);
        // Achievements opened from the profile is stacked, so both windows sit in the scroll
        // content.
        Assert.Equal(2, popup.scrollContent.childCount);
        // Back pops back to the profile; at the root of the stack the back button is hidden.
        Commands.Click("PermanentContainer/PopupWindow/window/back");
        Assert.False(popup.backButton.gameObject.activeSelf);

        // The profile's boards open without keeping it.
        Commands.Click(ServerButtons + "Achievements");
        Commands.Click("PermanentContainer/PopupWindow/window/back");
        // The profile's leaderboards button starts a fresh stack: one window, no back button.
        Commands.Click("PermanentContainer/PopupWindow/window/scroll/content/profile(Clone)/leaderboards");
        Engine.Step(1);
        Assert.Equal("Leaderboards", popup.headerText.text);
        Assert.Equal(1, popup.scrollContent.childCount);
        Assert.False(popup.backButton.gameObject.activeSelf);
        // Back with a single window closes the popup, and half a second later its content is
        // empty.
        popup.Back();
        Engine.Run(0.5f);
        Assert.False(PopupWindow.isActive);
        Assert.Equal(0, popup.scrollContent.childCount);
    }
}

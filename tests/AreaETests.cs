/*
 * Drives whole runs on the tower scenes through the test engine and checks what a player would
 * see: the runner climbing fallen pieces, death and the shield, pause and exit, the first run's
 * tutorial, the cube hint and friends' marks. It also checks the terrain code underneath: active
 * columns, the ring resolver, the pattern matcher and the run's total. Each test starts through
 * StartTower, which seeds the stored data, waits for the scene and decides whether pieces spawn on
 * their own. Tests that need exact terrain turn spawning off and place pieces with Drop. State
 * lives in singletons such as Level.Instance, LevelStats.Instance and the persisted data, so each
 * check reads them after Engine.Run or RunUntil has let frames pass.
 */
using System.Collections.Generic;
using System.Linq;
using Beldera.Gameserver;
using Beldera.Persist;
using Beldera.Terrain;
using Player;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 9, 11 (the hit), 12, 16 (tutorial, cube hint) and 23 (friends' marks): the run on the tower scene.
public class AreaETests : GameTest
{
    /// <summary>
    /// Name of the scene now active, compared with the Scenes constants to know where the game has
    /// got to.
    /// </summary>
    static string Active { get { return SceneManager.GetActiveScene().name; } }
    static PersistData Persist { get { return Singleton<PersistData, DontDestroyOnLoad>.Instance; } }
    /// <summary>
    /// Runner and Terrain are read through Level.Instance on every use, so after a restart they
    /// follow the new level rather than the one the test started with.
    /// </summary>
    static MotionControl Runner { get { return Level.Instance.Mc; } }
    static TerrainGenerator Terrain { get { return Level.Instance.terrain; } }

    // The first start goes to the tower; with the tutorial already done the pieces come at random, which a test may stop.
    Level StartTower(bool tutorialDone = true, bool randomPieces = false, string tower = Scenes.Tutorial)
    {
        // Writing the stored data before StartGame makes the boot read the tutorial as done, so
        // the game opens on the menu and the tower must then be loaded by hand.
        if (tutorialDone)
            PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1}");
        StartGame();
        if (tutorialDone)
        {
            Assert.True(Engine.RunUntil(() => Active == Scenes.Menu));
            // Two seconds let the menu settle before the loader is asked for the tower.
            Engine.Run(2);
            Singleton<Levels.LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(tower);
        }
        // Level.Exists is waited for as well as the scene name, so Terrain can be read on the next
        // line.
        Assert.True(Engine.RunUntil(() => Active == tower && Level.Exists));
        // Spawning stays on for the tutorial run and when a test asks for it; otherwise it is off,
        // so only pieces placed by Drop fall.
        Terrain.generate = !tutorialDone || randomPieces;
        // The loader's fade from black ends before anything is pressed.
        Engine.Run(1.5f);
        return Level.Instance;
    }

    /// <summary>
    /// Places one piece of the given id at a column of the ring with a rotation and returns its
    /// handler; tests wait for the handler to compare equal to null to see the piece removed.
    /// </summary>
    static PartHandler Drop(int partId, int column, int rotation = 0)
    {
        return Terrain.generatePart(Parts.Instance.getPart(partId), rotation, column);
    }

    [Fact]
    public void TheRunnerClimbsTheFallenPiecesAndTheRunCountsFloorsScoreAndTime()
    {
        // A piece touched lately: no hint stops the run.
        CubeTouchHint.LastTimeHint = System.DateTime.Now;
        // Tutorial run: spawning is on and the tutorial places its own bars.
        var level = StartTower(tutorialDone: false);
        Swipe.Run("3");
        // maxfloor reaching 2 within 8 s means the runner got on top of both bars.
        Assert.True(Engine.RunUntil(() => LevelStats.Instance.maxfloor == 2, 8));
        // The tutorial's two bars: the second landed on the first, and the runner climbed both.
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 2 }, level.terrain.stayTerrain.Skip(8).Take(7));
        Assert.Equal(2, Runner.floor);
        var stats = LevelStats.Instance;
        // The HUD score is read as a number after its seven-character "Score: " prefix and only
        // needs to be at least 200.
        Assert.True(stats.time > 3);
        Assert.Contains("Floor: 2", Commands.Texts());
        Assert.True(int.Parse(Commands.Texts().Single(t => t.StartsWith("Score: ")).Substring(7)) >= 200);
        // With the tutorial over, tricks score.
        Swipe.Run("8");
        Assert.True(Engine.RunUntil(() => stats.score > 0, 2));
        // stats.score was still 0 until this trick, so exactly 200 comes from the one swipe.
        Assert.Equal(200, stats.score);
        // Past the first level's floors the scene set blends to the next scene.
        Engine.Run(1.5f);
        Assert.Equal(1, SceneSet.Instance.ActualLevel.sceneId);
        // The tutorial is over: pieces now come at random ahead of the runner.
        int spawned = level.terrain.handlers.Count;
        Engine.Run(5);
        Assert.True(level.terrain.handlers.Count > spawned);
    }

    [Fact]
    public void APieceFallingOnTheRunnerKillsItAndEndsTheRunUnlessTheShieldTakesTheHit()
    {
        // Default start: tutorial done, spawning off, so only the two dropped pieces fall.
        StartTower();
        var life = Runner.GetComponent<LifeControl>();
        bool ended = false;
        // EndGame comes later than the death itself, so a flag set by the event is waited on
        // rather than read at once.
        LevelOperations.Instance.subscribe<EndGame>(() => ended = true);

        // The shield is switched on for one hit, and both pieces are dropped on the runner's own
        // column, stepCorrected.
        Runner.GetComponent<ShieldField>().Enable(true, 1);
        var first = Drop(2, Runner.stepCorrected);
        // The first piece is removed within 4 s without killing the runner, and it uses up the
        // shield.
        Assert.True(Engine.RunUntil(() => first == null, 4));
        Assert.False(life.dead);
        Assert.False(Runner.GetComponent<ShieldField>().isShieldActive);

        // With no shield left the same drop kills; life.killer holds that very handler, and the
        // phase goes to Dying, then to EndGame within 3 s.
        var second = Drop(2, Runner.stepCorrected);
        Assert.True(Engine.RunUntil(() => life.dead, 4));
        Assert.Same(second, life.killer);
        Assert.Equal(GamePhases.Dying, LevelStats.Instance.gamePhase);
        Assert.True(Engine.RunUntil(() => ended, 3));
        Assert.Equal(GamePhases.EndGame, LevelStats.Instance.gamePhase);
    }

    [Fact]
    public void PauseStopsTheClockAndThePiecesResumeGoesOnRestartAndExitLeave()
    {
        // NightTower rather than the default scene shows that Restart reloads whichever tower was
        // being played.
        var level = StartTower(tower: Scenes.NightTower);
        // Piece 1 at column 10 falls away from the runner; its height shows whether falling is
        // frozen.
        var piece = Drop(1, 10);
        Engine.Run(0.2f);
        // The device's back button opens the pause menu, as its Pause button does.
        Commands.Run(new[] { "key", "Escape" });
        Assert.Contains("label: Resume", Commands.Texts());
        // The clock and the piece's height must not change through a second of pause, and both
        // must move on within half a second of Resume.
        float time = LevelStats.Instance.time, y = piece.transform.position.y;
        Engine.Run(1);
        Assert.Equal(time, LevelStats.Instance.time);
        Assert.Equal(y, piece.transform.position.y);
        Commands.Click("Resume");
        Engine.Run(0.5f);
        Assert.True(LevelStats.Instance.time > time && piece.transform.position.y < y);

        // Losing the focus during play presses the pause button; Restart loads the tower being played again.
        Engine.SendApplicationMessage("OnApplicationFocus", false);
        // timeScale is read straight after the message with no frame run, so the pause takes
        // effect at once.
        Assert.Equal(0, Time.timeScale);
        Commands.Click("Restart");
        // The level must be a new instance, so a plain resume would not pass; timeScale back at 1
        // shows the reload undid the pause.
        Assert.True(Engine.RunUntil(() => Level.Exists && Level.Instance != level && Active == Scenes.NightTower));
        Assert.Equal(1, Time.timeScale);
        // Waits out the new scene's fade before pressing Pause.
        Engine.Run(1.5f);

        // Exit asks first; cancelling goes back to the pause menu, confirming leaves for the menu.
        Commands.Click("Pause");
        Commands.Click("Exit");
        Engine.Run(0.5f);
        Assert.Contains("text: Leave the run?", Commands.Texts());
        // The dialog's buttons are found by their full path under the permanent container, which
        // outlives scene loads.
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/cancel");
        Engine.Run(1);
        // After cancelling the tower is still active, and Exit is pressed again straight away,
        // which needs the pause menu to be back.
        Assert.Equal(Scenes.NightTower, Active);
        Commands.Click("Exit");
        Engine.Run(0.5f);
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/confirm");
        Assert.True(Engine.RunUntil(() => Active == Scenes.Menu));
    }

    [Fact]
    public void TheFirstRunTeachesTheSwipeAndIsMarkedDone()
    {
        // Tutorial not stored as done: the boot goes straight to the tower with the intro showing
        // and tricks switched off.
        StartTower(tutorialDone: false);
        var tutorial = TutorialManager.instance;
        Assert.False(tutorial.tutorialDone);
        Assert.True(tutorial.intro.introActive);
        Assert.False(Runner.GetComponent<TrickManager>().enabled);
        Swipe.Run("3");
        Assert.False(tutorial.intro.introActive);
        Assert.True(Engine.RunUntil(() => tutorial.tutorialDone, 8));
        // The flag is written to persisted data as 1, the same value the other tests seed through
        // the stored JSON.
        Assert.Equal(1, Persist.Get<int>(TutorialManager.tutorialDoneKey, 0));
        Assert.True(Runner.GetComponent<TrickManager>().enabled);
        Assert.Null(Terrain.strategy);
    }

    [Fact]
    public void TheCubeHintStopsTimeOverAPieceAboutToLandAheadUntilATapTouchesIt()
    {
        StartTower();
        // The finger is the hint's pointer; while it is active, the hint is showing.
        var finger = GameObject.Find("HUD/CubeTouchHint").GetComponent<CubeTouchHint>().finger.gameObject;
        // The hint is expected over the piece three columns ahead; the second piece, two columns
        // behind, must not take the hint from it.
        var piece = Drop(2, Runner.stepCorrected + 3);
        // A piece falling beside the runner hides no hint over another.
        Drop(2, Runner.stepCorrected - 2);
        Assert.True(Engine.RunUntil(() => finger.activeSelf, 2));
        Assert.Contains("Hint: Tap the piece to drop it", Commands.Texts());
        Engine.Run(1);
        // After a second of the hint time is fully stopped, so the piece's height is read while
        // frozen.
        Assert.Equal(0, Time.timeScale);
        float y = piece.transform.position.y;

        // A finger on the screen where the hint points touches the piece: it drops fast, time goes on and no gesture begins.
        Input.SetMouse(finger.transform.position, true);
        // Two frames with the button held let the gesture pad see the press; its phase END shows
        // that no gesture began.
        Engine.Step(2);
        Assert.Equal(Gesturator.GestPhase.END, Level.Instance.gesturator.phase);
        Input.SetMouse(finger.transform.position, false);
        // The press is released before the touch is checked.
        Engine.Step(1);
        Assert.True(piece.touched);
        Assert.False(finger.activeSelf);
        Engine.Run(1);
        Assert.Equal(1, Time.timeScale);
        // A second later time runs at 1 again, and the piece has settled (stay) lower than where
        // it hung.
        Assert.True(piece.stay && piece.transform.position.y < y);
    }

    [Fact]
    public void PassingAFriendsBestFloorTellsTheFriend()
    {
        // A piece touched lately: no hint stops the run.
        CubeTouchHint.LastTimeHint = System.DateTime.Now;
        // The fake PlayFab server is emptied here and again at the end, so the players and friends
        // added here reach no other test.
        PlayFabServer.Reset();
        PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1}");
        StartGame();
        // The test signs in as a guest through the login window's button, which appears some time
        // after the menu, so the local user exists on the server.
        Assert.True(Settled(Scenes.Menu) && Engine.RunUntil(() => GameObject.Find("PermanentContainer/LoginWindow/overlay/window/content/guest") != null));
        Commands.Click("PermanentContainer/LoginWindow/overlay/window/content/guest");
        Assert.True(Engine.RunUntil(() => GameserverManager.IsAuthenticated));
        // me is the server's record of the signed-in user, needed to add friends to it.
        var me = PlayFabServer.Find(GameserverManager.LocalUser.id);
        var bob = PlayFabServer.AddPlayer("Bob");
        // Bob's statistic "11" is 1 and the other friends' are 2, 3 and 4, so Bob's is the lowest.
        bob.Statistics["11"] = 1;
        PlayFabServer.AddFriend(me, bob);
        // More friends near than the three marks: Bob's mark is kept until he is passed.
        foreach (var floor in new[] { 2, 3, 4 })
        {
            var friend = PlayFabServer.AddPlayer("Friend " + floor);
            friend.Statistics["11"] = floor;
            PlayFabServer.AddFriend(me, friend);
        }
        Engine.Run(2);
        Singleton<Levels.LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(Scenes.Tutorial);
        Assert.True(Engine.RunUntil(() => Active == Scenes.Tutorial && Level.Exists));
        // With spawning off, two bars dropped at columns 3 and 6 give the runner fixed ground to
        // climb.
        Terrain.generate = false;
        Drop(1, 3);
        Drop(1, 6);
        Engine.Run(2);
        Swipe.Run("3");

        // First a mark with Bob's name must be on screen; then exactly one push reaches Bob and
        // the run gains 50 bonus money.
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<LeaderboardMark>().Any(m => m.entry != null && m.entry.DisplayName == "Bob"), 6));
        Assert.True(Engine.RunUntil(() => bob.Pushes.Count == 1, 6));
        Assert.Equal(50, LevelStats.Instance.bonusMoney);
        PlayFabServer.Reset();
    }

    [Fact]
    public void ActiveColumnsQueueTheFallsRoundTheRingAndPlantThemWhenTheyLand()
    {
        StartTower();
        var columns = Terrain.activeColumns;
        // Bar 1 at column 28 reaches over the ring's end, so the active columns wrap to 28, 29, 0
        // and 1.
        var bar = Drop(1, 28);
        Assert.Equal(new[] { 0, 1, 28, 29 }, Enumerable.Range(0, 30).Where(columns.isActive));
        // canPlace takes a column and a width: two columns from 29 meet the falling bar; columns 2
        // to 4 are free, but column 1 beside them is falling, hence one falling neighbour.
        Assert.False(columns.canPlace(29, 2));
        Assert.True(columns.canPlace(2, 3));
        Assert.Equal(1, columns.numOfFallingNeigbours(2, 3));
        // Piece 2 at column 0 queues on the bar still falling there: get(0) still returns the bar,
        // and the new piece's destination is 1, the bar's top.
        var above = Drop(2, 0);
        Assert.Same(bar, columns.get(0));
        Assert.Equal(1, above.destinationY);

        // After both land the stay heights are 1 under the bar alone and 3 where piece 2 sits on
        // it, so piece 2 is two blocks tall; landed pieces leave the active queue and are kept per
        // column in lastStayHandlers.
        Assert.True(Engine.RunUntil(() => bar.stay && above.stay));
        Assert.True(bar.isPassed());
        Assert.Equal(new[] { 1, 1, 3, 3 }, new[] { 28, 29, 0, 1 }.Select(s => Terrain.stayTerrain[s]));
        Assert.Null(columns.get(0));
        Assert.Same(bar, columns.lastStayHandlers[29].Peek());
        Assert.Same(above, columns.lastStayHandlers[0].Peek());

        // Taking away a falling piece also takes the ones queued behind it.
        var low = Drop(2, 0);
        var high = Drop(2, 0);
        // Column 0 stands at 3 and low is two tall, so high waits at 5.
        Assert.Equal(5, high.destinationY);
        // Deleting low takes high with it within one step, and the column's terrain stays at 3.
        low.delete();
        Engine.Step(1);
        Assert.True(low == null && high == null);
        Assert.Null(columns.get(0));
        Assert.Equal(3, Terrain.terrain[0]);

        // Pieces taken away together: the ones below stay known, and the ones queued behind go with the first.
        var first = Drop(2, 10);
        var middle = Drop(2, 10);
        var last = Drop(2, 10);
        // With the two upper pieces deleted, first is again the latest active handler in column
        // 10, so next queues behind it and goes when first is deleted.
        middle.delete();
        last.delete();
        Assert.Same(first, columns.lastActiveHandlers[10].Peek());
        var next = Drop(2, 10);
        first.delete();
        Engine.Step(1);
        Assert.True(next == null);
    }

    [Fact]
    public void TheResolverMapsTheRingAndPushesPointsOutOfTheBlocks()
    {
        StartTower();
        var col = Runner.col;
        // The ring has 30 steps: -1 wraps to 29, and DeltaStep(25, 7) counts forward 25→29→0→7,
        // which is 12 steps.
        Assert.Equal(29, CollisionResolver.normalizeStep(-1));
        Assert.Equal(12, CollisionResolver.DeltaStep(25, 7));
        // Steps 0, 7, 14, 21 and 28 each go to an angle, then to a world point at radius 3, and
        // back to the same step.
        for (int s = 0; s < 30; s += 7)
            Assert.Equal(s, CollisionResolver.getStep(CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(s), 3)));
        // 3 * 12 + 3 sits a quarter past the start of step 3: 0.25 of the way running one way,
        // 0.75 running the other.
        Assert.Equal(0.25f, CollisionResolver.getStepPosition(3 * 12 + 3, 1), 3);
        Assert.Equal(0.75f, CollisionResolver.getStepPosition(3 * 12 + 3, -1), 3);
        Assert.Equal(12f, CollisionResolver.lengthToAngle * Level.Instance.blockHeight, 3);
        // Height -1 in step 5 is inside the ground; height 0 is not.
        Assert.True(col.isInTerrain(5, -1));
        Assert.False(col.isInTerrain(5, 0));

        // The bar is held at height 2.9 over step 5, so a head at height 3 in step 5 is pushed
        // down below it by a vertical correction.
        var bar = Drop(1, 5);
        bar.transform.position = new Vector3(0, 2.9f, 0);
        var direction = new CollisionResolver.CorrectionDirection { angle = CollisionResolver.getPositionAngle(4) };
        var head = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(5), 3f);
        var crushed = col.alignPosition(head, new CollisionResolver.CorrectedData(), direction, CollisionResolver.mode.all);
        Assert.Equal(CollisionResolver.mode.verticalActive, crushed.mode);
        Assert.True(crushed.correctedPosition.y < 2.9f);
        // Angle 5 * 12 + 1 is just inside step 5 at a height within the bar, so the correction is
        // sideways and still reports step 5.
        var side = CollisionResolver.toWorldPos(5 * 12 + 1, 3.6f);
        var pushed = col.alignPosition(side, new CollisionResolver.CorrectedData(), direction, CollisionResolver.mode.all);
        Assert.Equal(CollisionResolver.mode.horizontalActive, pushed.mode);
        Assert.Equal(5, pushed.step);

        // placeAt(0) sets the bar on the ground; a point 0.8 high in step 6 is lifted to the bar's
        // top at 1, and a height of 1.5 there is 0.5 above it.
        bar.placeAt(0);
        var sunk = col.alignPosition(CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(6), 0.8f), new CollisionResolver.CorrectedData(), direction, CollisionResolver.mode.all);
        Assert.True(sunk.corrected);
        Assert.Equal(1f, sunk.correctedPosition.y);
        Assert.Equal(0.5f, col.getVDistanceFromTerrain(1.5f, 6));
    }

    [Fact]
    public void TheMatcherParsesTerrainPatternsAndTestsThePredictedTerrain()
    {
        StartTower();
        var parsed = TerrainMatcher.parseTerrain("=0>1<2!3");
        // Each condition is a sign and a number: = equals, > greater, < less, ! not equal.
        Assert.Equal(new[] { ConditionMode.Equals, ConditionMode.Greater, ConditionMode.Less, ConditionMode.NotEqual }, parsed.Select(c => c.mode));
        Assert.Equal(new[] { 0, 1, 2, 3 }, parsed.Select(c => c.treshold));
        // A sign with no number yields null.
        Assert.Null(TerrainMatcher.parseTerrain("="));

        var matcher = new TerrainMatcher(Runner.terrain, Runner.col, Runner);
        var predicted = Runner.terrain.predictedTerrain;
        // Predicted heights are 0 everywhere except 1 at step 1 and 3 at step 2.
        for (int i = 0; i < predicted.Length; i++) predicted[i] = 0;
        predicted[1] = 1;
        predicted[2] = 3;
        var step = TerrainMatcher.parseTerrain("=0=1>2");
        Assert.Equal(0, matcher.refHeight(step));
        // From step 0 in direction 1 the heights read 0, 1, 3, so =0 =1 >2 holds while =2 fails on
        // the 3; in direction -1 they read 0, 0, 0 and =1 fails.
        Assert.True(matcher.testTerrain(0, 0, step, 1));
        Assert.False(matcher.testTerrain(0, 0, TerrainMatcher.parseTerrain("=0=1=2"), 1));
        Assert.False(matcher.testTerrain(0, 0, step, -1));
        // Measured against height 3 at step 2 going back, step 2 is level (=0) and step 1, at
        // height 1, is lower (<0).
        Assert.True(matcher.testTerrain(2, 3, TerrainMatcher.parseTerrain("=0<0"), -1, absoluteReference: true));
    }

    [Fact]
    public void TheTotalWeighsScoreTimeAndFloorsAndIsSavedOnce()
    {
        StartTower();
        var stats = LevelStats.Instance;
        stats.AddScore(250);
        stats.time = 12.6f;
        stats.maxfloor = 3;
        // The expected total is written as its parts: 250 of score, 130 for the 12.6 s of time and
        // 300 for the three floors.
        Assert.Equal(250 + 130 + 300, stats.GetTotal());
        Assert.Equal(25, stats.CountTrickMoney());
        stats.bonusMoney = 5;
        stats.moneyBonusMultiplier = 1.5f;
        // 45 equals the 25 of trick money plus the 5 bonus, times 1.5.
        Assert.Equal(45, stats.CountTotalMoney());

        int coins = Beldera.Money.MoneyManager.GetMoneyAmount();
        // Saving twice adds the coins only once, and the 680 total is both stored locally and set
        // as the TETY_SCORE statistic.
        stats.SaveStats();
        stats.SaveStats();
        Assert.Equal(coins + 45, Beldera.Money.MoneyManager.GetMoneyAmount());
        Assert.Equal(680, Persist.Get<int>(LevelStats.lastGameScoreKey, 0));
        Assert.Equal(680, GameserverManager.LocalUser.GetStatistic("TETY_SCORE"));
    }
}

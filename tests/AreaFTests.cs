/*
 * Plays runs through the gesture pad and checks what follows from each move: which swipes are
 * allowed, how tricks score and chain, and how gestures unlock by level or purchase. It also
 * covers the first run's tutorial, the death popup's ways to continue, the end screen's coins and
 * replay. StartRun brings every test to the same point: the tower reloaded with the tutorial
 * marked done, plus a Newgesture subscription that lists in newGestures each gesture the pad
 * accepted. Die kills the runner and lets the popups come up, and Offer then finds the popup's
 * continue controller. Each test ends with NoErrors, so an error logged anywhere during the run
 * fails it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.InApp;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
using Gesturator;
using Levels;
using Popup;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Area F: the gesture pad and its rules, the first run's tutorial, the end of a run, unlocks and replay.</summary>
public class AreaFTests : GameTest
{
    /// <summary>
    /// Filled by the Newgesture subscription in StartRun; xUnit makes a new instance for each test,
    /// so the list starts empty every time.
    /// </summary>
    readonly List<int> newGestures = new List<int>();

    /// <summary>A run on the tower after the tutorial: the first start, the tutorial marked done, the tower loaded again.</summary>
    MotionControl StartRun()
    {
        // A piece touched lately: no hint stops the run.
        CubeTouchHint.LastTimeHint = DateTime.Now;
        StartGame();
        // Waits until the pad exists and the loader's black cover is gone, then marks the tutorial
        // done before reloading the tower.
        Engine.RunUntil(() => GesturatorRoot.userGesturator != null && !LevelLoader.Instance.black.IsActive());
        PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
        var first = UnityEngine.Object.FindObjectOfType<Level>();
        LevelLoader.Instance.loadLevel(Player.Scenes.Tutorial);
        // The new level is told apart from the first by instance, since both are the same scene.
        Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Level>() != first && GesturatorRoot.userGesturator != null);
        Engine.Run(0.5f);
        // Subscribed after the reload and a half-second wait, so only gestures of this run are
        // listed.
        LevelOperations.Instance.subscribe<Newgesture>(g => newGestures.Add(g.gesture));
        return Level.Instance.Mc;
    }

    /// <summary>
    /// Compares the runner's state with the Animator hash of a state name.
    /// </summary>
    static bool InState(MotionControl mc, string state) { return mc.actualState == Animator.StringToHash(state); }

    static void Die()
    {
        Level.Instance.player.GetComponent<LifeControl>().die();
        // 1.2 s lets the death play out and the popup or end screen appear.
        Engine.Run(1.2f);
    }

    /// <summary>No error logged; PersistData's save, which serialises on a worker thread while a new scene's Start writes, is left out (a race of area A).</summary>
    void NoErrors()
    {
        // Errors are de-duplicated, so a repeated error shows once in the failure message.
        var errors = Errors.Where(e => !e.Contains("Collection was modified")).Distinct().ToList();
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    static ContinueController Offer()
    {
        // The first enabled ContinueController, the one shown after a death; inactive copies are
        // passed over.
        return UnityEngine.Object.FindObjectsOfType<ContinueController>().FirstOrDefault(c => c.isActiveAndEnabled);
    }

    [Fact]
    public void Job10_SwipeStartsTheAllowedMove_TricksScoreAndCombosCount()
    {
        var mc = StartRun();
        var tricks = mc.GetComponent<TrickManager>();
        // Swipe 8 before the run starts is ignored: no event is raised and the runner stays idle.
        Player.Swipe.Run("8");
        Assert.Empty(newGestures);
        Assert.True(InState(mc, MotionControl.IdleState));

        // Swipe 3 starts the run; repeated while running, it raises no second event.
        Player.Swipe.Run("3");
        Assert.Equal(new[] { 3 }, newGestures);
        Assert.True(mc.isRunning);
        Engine.Run(0.5f);
        Player.Swipe.Run("3");
        Assert.Equal(new[] { 3 }, newGestures);

        // Swipe 8 now jumps for combo 1 and 200 points; another 8 after 0.7 s makes combo 2, worth
        // 400, 600 in all.
        Player.Swipe.Run("8");
        Assert.True(InState(mc, "jump"));
        Assert.Equal(1, tricks.comboCount);
        Assert.Equal(200, LevelStats.Instance.score);
        Assert.Subset(new HashSet<string>(Player.Commands.Texts()), new HashSet<string> { "Trick: Jump", "Points: +200", "Label: Combo" });
        Engine.Run(0.7f);
        Player.Swipe.Run("8");
        Assert.Equal(new[] { 3, 8, 8 }, newGestures);
        Assert.Equal(2, tricks.comboCount);
        Assert.Equal(200 + 400, LevelStats.Instance.score);
        Assert.Contains("Points: +400", Player.Commands.Texts());
        // A label shows for 1.5 s, and the combo with it.
        Engine.Run(1.6f);
        Assert.DoesNotContain(Player.Commands.Texts(), t => t.StartsWith("Trick: ") || t == "Label: Combo");
        NoErrors();
    }

    [Fact]
    public void GestureRules_AllowAndRemoveAtTheRunnersPlace()
    {
        var mc = StartRun();
        var pad = GesturatorRoot.userGesturator;
        // isAllowed on the pad refreshes every gesture's flag, which is then read from the gesture
        // found by its code.
        Func<int, bool> allowed = code => { pad.isAllowed(); return GesturatorRoot.find(code).isAllowed; };
        Assert.True(allowed(3));
        Assert.False(allowed(8));

        Player.Swipe.Run("3");
        Engine.Run(0.5f);
        Assert.False(allowed(3));
        Assert.True(allowed(8));
        // A terrain distance of 0.5, or a speed of 0, each close gesture 8 again.
        mc.terrain.distance = 0.5f;
        Assert.False(allowed(8));
        mc.terrain.distance = 5;
        mc.speed = 0;
        Assert.False(allowed(8));

        // Gesture 9 holds when the first condition's rules pass (the runner's step, its direction,
        // ground under 0.5) and fails while gesture 3 is allowed; the null among the rules does
        // not stop the first condition.
        var own = new Gesture(9)
        {
            conditions = new[]
            {
                new GestureCondition { result = true, rules = new Rule[] { null, new StepIs { step = mc.stepCorrected }, new DirectionIs { direction = mc.direction }, new GroundLess { ground = 0.5f } } },
                new GestureCondition { result = false, rules = new Rule[] { new OtherIsAllowed { gesture = 3 } } },
            }
        };
        own.setContext(pad);
        own.resolveIfAllowed();
        Assert.True(own.isAllowed);
        // Resolving fills the pad's check positions: the first is at the runner's step, and each
        // is a separate object.
        Assert.Equal(mc.stepCorrected, pad.checkPositions[0].step);
        Assert.NotSame(pad.checkPositions[0], pad.checkPositions[1]);
        ((StepIs)own.conditions[0].rules[1]).step = mc.stepCorrected + 1;
        own.resolveIfAllowed();
        Assert.False(own.isAllowed);

        // A terrain check passing for a wall gone keeps no offset from when it stood.
        var wall = new TerrainCheck { terrain = new Beldera.Terrain.TerrainMacro("", "=0>0"), maxTerrainDistace = 3, okIf = TrueFalse.notEqual };
        var at = pad.checkPositions[0];
        var predicted = mc.terrain.predictedTerrain;
        for (int i = 0; i < predicted.Length; i++) predicted[i] = 0;
        // A height of 1 three steps ahead in the pad's direction, within the check's distance of
        // 3, fails the check; with that step back at 0 it passes and offsetToDestinationStep is 0.
        predicted[CollisionResolver.normalizeStep(at.step + 3 * pad.direction)] = 1;
        Assert.False(wall.resolve(pad, at));
        predicted[CollisionResolver.normalizeStep(at.step + 3 * pad.direction)] = 0;
        Assert.True(wall.resolve(pad, at));
        Assert.Equal(0, wall.offsetToDestinationStep);
        NoErrors();
    }

    [Fact]
    public void GestureTrickMapper_TricksSlotsAndBoughtTransitions()
    {
        StartRun();
        GestureTrickMapper.MapTricksToGestures();
        // Gesture 83 carries two tricks; before Backflip is owned its allow list is -1 and its
        // terrain checks are not marked purchased.
        var backflips = Gesture.GetByCode(83);
        Assert.Equal(new[] { "Wall backflip", "Backflip" }, backflips.tricks.Select(t => t.name));
        Assert.Equal(new[] { -1 }, GestureTrickMapper.trickAllow[83]);
        Assert.Equal(1, GestureTrickMapper.slotForTrick[3]);
        Assert.Empty(GestureTrickMapper.trickAllow[8]);
        var checks = backflips.conditions.Cast<AutoGestureCondition>().Select(c => c.terrainCheck).ToArray();
        Assert.All(checks, c => Assert.False(c.purchased));

        // userData 1 marks Backflip as owned: mapping again allows 83 from gesture 3 and marks its
        // checks purchased, while gesture 87's stay unpurchased and 83 is still not available.
        TrickInfo.GetByName("Backflip").userData = 1;
        GestureTrickMapper.MapTricksToGestures();
        Assert.Equal(new[] { 3 }, GestureTrickMapper.trickAllow[83]);
        Assert.All(checks, c => Assert.True(c.purchased));
        Assert.False(((AutoGestureCondition)Gesture.GetByCode(87).conditions[0]).terrainCheck.purchased);
        Assert.Equal(Gesture.Availability.False, backflips.availability);

        // Buying through the store and completing the purchase opens 83; once the run has started
        // it is allowed and leads to the backflip state.
        IAPStoreManager.Instance.BuyProductID(backflips.unlockedByInApp);
        UnityPurchasing.CompletePurchaseForTests(backflips.unlockedByInApp);
        GestureTrickMapper.MapTricksToGestures();
        Player.Swipe.Run("3");
        Engine.Run(0.5f);
        GesturatorRoot.userGesturator.isAllowed();
        Assert.True(backflips.isAllowed);
        Assert.Equal(Animator.StringToHash("backflip"), backflips.destinationState);
        NoErrors();
    }

    [Fact]
    public void Job11_DieThenContinueForCoins_ThenTheCountdownEndsTheRun()
    {
        var mc = StartRun();
        Player.Swipe.Run("3");
        Engine.Run(1);
        // A score of 1500 and 150 coins make the paid continue possible; paying leaves 50 of the
        // coins added here and revives the runner in the Playing phase.
        LevelStats.Instance.AddScore(1500);
        MoneyManager.addCoins(150);
        Die();
        Assert.True(PopupWindow.isActive);
        var offer = Offer();
        Assert.True(offer.buttonPrice.interactable);
        Assert.False(offer.buttonPurchased.gameObject.activeSelf);
        offer.buttonPrice.onClick.Invoke();
        Engine.Run(1);
        Assert.Equal(50, MoneyManager.GetMoneyAmount());
        Assert.False(mc.GetComponent<LifeControl>().dead);
        Assert.Equal(GamePhases.Playing, LevelStats.Instance.gamePhase);

        // A stored continue shows the purchased button instead of the price; left unused for 8 s,
        // the countdown closes the popup and the end screen shows.
        PersistData.Instance.Set(ContinueController.resurrectCountKey, 1);
        Die();
        offer = Offer();
        Assert.False(offer.buttonPrice.interactable);
        Assert.True(offer.buttonPurchased.gameObject.activeSelf);
        Engine.Run(8);
        Assert.False(PopupWindow.isActive);
        var end = EndGameController.instance;
        Assert.True(end.endMenu.gameObject.activeSelf);
        var stats = LevelStats.Instance;
        // Each end-screen text must equal the matching LevelStats value, with time rounded to
        // whole seconds.
        Assert.Equal(stats.score.ToString(), end.score.GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(Mathf.RoundToInt(stats.time).ToString(), end.time.GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(stats.maxfloor.ToString(), end.level.GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(stats.GetTotal().ToString(), end.total.GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(stats.CountTotalMoney().ToString(), end.totalMoney.GetComponent<TMPro.TMP_Text>().text);
        // The run's coins are added onto the 50, and the stored continue is still 1 because it was
        // not used.
        Assert.Equal(50 + stats.CountTotalMoney(), MoneyManager.GetMoneyAmount());
        Assert.Equal(1, PersistData.Instance.Get<int>(ContinueController.resurrectCountKey));
        // A hint asked for after another one shows instead of it.
        end.SetVariant("GESTURE_UNLOCKED");
        end.SetVariant("TRICK_AVAILABLE");
        Assert.Equal(new[] { false, true }, end.variants.Take(2).Select(v => v.enable.activeSelf));
        NoErrors();
    }

    [Fact]
    public void ContinueOffer_NeedsTheScoreAndOneWayToContinue()
    {
        StartRun();
        // The end controller's own ContinueController is tested directly, with no death or popup.
        var template = EndGameController.instance.continueController;
        MoneyManager.addCoins(100);
        // An ad owed from an earlier continue closes the ad's way.
        PlayerPrefs.SetInt("resurrectAdOnEnd", 1);
        // Below the needed score there is no continue; at 1000 the coins open it.
        Assert.False(template.CanBeRessurected());
        LevelStats.Instance.AddScore(1000);
        Assert.True(template.CanBeRessurected());
        // After one continue in this run coins no longer open it, but a stored continue does.
        LevelStats.Instance.resurectedCounter = 1;
        Assert.False(template.CanBeRessurected());
        template.AddRessurections(1);
        Assert.Equal(1, PersistData.Instance.Get<int>(ContinueController.resurrectCountKey));
        Assert.True(template.CanBeRessurected());
        // With stored continues cleared, the ad alone opens it once no ad is owed.
        template.PurchasedRessurections = 0;
        // The ad, which the boot's UnityAdsInitializer made ready.
        PlayerPrefs.SetInt("resurrectAdOnEnd", 0);
        Assert.True(template.CanBeRessurected());
        NoErrors();
    }

    [Fact]
    public void ContinueByAd_ResurrectsOnlyWhenTheAdFinished_StoredContinueIsUsedUp()
    {
        var mc = StartRun();
        LevelStats.Instance.AddScore(1500);
        // Holding the ad keeps it showing until the test finishes it, so the placement can be
        // checked and the result chosen.
        Advertisement.HoldShowForTests = true;
        Die();
        Offer().buttonAd.onClick.Invoke();
        Assert.Equal("resurrect", Advertisement.pendingPlacement);
        Advertisement.FinishShowForTests(ShowResult.Finished);
        Engine.Run(1);
        Assert.False(mc.GetComponent<LifeControl>().dead);

        // With two stored continues the purchased button revives the runner and leaves one.
        PersistData.Instance.Set(ContinueController.resurrectCountKey, 2);
        Die();
        Offer().buttonPurchased.onClick.Invoke();
        Engine.Run(1);
        Assert.False(mc.GetComponent<LifeControl>().dead);
        Assert.Equal(1, PersistData.Instance.Get<int>(ContinueController.resurrectCountKey));

        // Unheld, as in the player, the ad ends at once as skipped: the run ends.
        Advertisement.HoldShowForTests = false;
        Die();
        Offer().buttonAd.onClick.Invoke();
        Engine.Run(2);
        Assert.True(EndGameController.instance.endMenu.gameObject.activeSelf);
        // After a skipped ad the end screen shows without the double-coins offer.
        Assert.False(EndGameController.instance.doubleCoins.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void DoubleCoinsAd_DoublesTheShownCoins()
    {
        StartRun();
        // A score of 500 is not enough for a continue, so the death goes straight to the end
        // screen with no popup.
        LevelStats.Instance.AddScore(500);
        Advertisement.HoldShowForTests = true;
        Die();
        Assert.False(PopupWindow.isActive);
        var end = EndGameController.instance;
        Engine.Run(2);
        // After 2 s the double-coins button shows, with the run's 50 coins already in the purse.
        Assert.True(end.doubleCoins.gameObject.activeSelf);
        Assert.Equal(50, MoneyManager.GetMoneyAmount());
        end.doubleCoins.onClick.Invoke();
        // While the ad shows no other is ready: an ad button enabled now takes no press.
        var adButton = new GameObject("ad", typeof(UnityEngine.UI.Button), typeof(Beldera.Advertisements.UnityAdsButton));
        Engine.Step(1);
        // Toggling the object runs its enable logic again while the ad is still held.
        adButton.SetActive(false);
        adButton.SetActive(true);
        Assert.False(adButton.GetComponent<UnityEngine.UI.Button>().interactable);
        Advertisement.FinishShowForTests(ShowResult.Finished);
        Engine.Run(1);
        // Once the ad finishes, the shown total doubles to 100 and the button hides.
        Assert.Equal("100", end.totalMoney.GetComponent<TMPro.TMP_Text>().text);
        Assert.False(end.doubleCoins.gameObject.activeSelf);
        // A text that is no number, set while a count runs, stays.
        end.totalMoney.setText("200");
        Engine.Run(0.2f);
        end.totalMoney.setText("-");
        Engine.Run(1);
        Assert.Equal("-", end.totalMoney.GetComponent<TMPro.TMP_Text>().text);
        NoErrors();
    }

    [Fact]
    public void Job16_FirstRunTeachesTheSwipe_ThenTheNextStartGoesToTheMenu()
    {
        StartGame();
        // A fresh start with no stored data opens the tower with the intro.
        Engine.RunUntil(() => GesturatorRoot.userGesturator != null);
        Engine.Run(1);
        var finger = GuiTutorialFinger.Instance;
        var intro = TutorialManager.instance.intro;
        Assert.True(intro.introActive);
        Assert.True(finger.finger.gameObject.activeSelf);
        // The finger waits for the intro's gesture, and that gesture's leaf is selected on the
        // pad.
        Assert.Equal(intro.gesture, finger.waitingGesture);
        var leaf = finger.gesture.leafs.First(l => l.gesture == intro.gesture);
        Assert.True(leaf.selected);

        Player.Swipe.Run(intro.gesture.ToString());
        Assert.False(intro.introActive);
        Assert.True(Level.Instance.Mc.isRunning);
        // Dying after the first move marks the tutorial done.
        Die();
        Assert.Equal(1, PersistData.Instance.Get<int>(TutorialManager.tutorialDoneKey));

        // Focus loss saves the data; WaitFor holds until the stored JSON has the flag, so the next
        // start reads it and goes to the menu.
        Engine.SendApplicationMessage("OnApplicationFocus", false);
        Assert.True(WaitFor(() => SyleMex.DataStore.Instance.GetString(DataStoreConnector.key).Contains(TutorialManager.tutorialDoneKey + "\":1")));
        StartGame();
        Engine.RunUntil(() => SceneManager.GetActiveScene().name == Player.Scenes.Menu);
        Assert.Equal(Player.Scenes.Menu, SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void Job18_GesturesUnlockByLevelOrPurchase_AndTheMenuHearsOfANewOne()
    {
        StartRun();
        var frontflip = Gesture.GetByCode(87);
        var backflip = Gesture.GetByCode(83);
        // Both flips start locked; buying 83 unlocks it only once the purchase completes.
        Assert.True(frontflip.resolveLocked());
        Assert.True(backflip.resolveLocked());
        IAPStoreManager.Instance.BuyProductID(backflip.unlockedByInApp);
        Assert.True(backflip.resolveLocked());
        UnityPurchasing.CompletePurchaseForTests(backflip.unlockedByInApp);
        Assert.False(backflip.resolveLocked());

        // With 2500 points and a stored continue, the end screen's first variant shows after the
        // death, and 87 unlocks only after 6 s more.
        LevelStats.Instance.AddScore(2500);
        PersistData.Instance.Set(ContinueController.resurrectCountKey, 1);
        Die();
        Assert.True(WaitFor(() => EndGameController.instance.variants[0].Active));
        Assert.True(frontflip.resolveLocked());
        Engine.Run(6);
        Assert.False(frontflip.resolveLocked());
        LevelLoader.Instance.loadLevel(Player.Scenes.Menu);
        Engine.RunUntil(() => SceneManager.GetActiveScene().name == Player.Scenes.Menu);
        // The menu's trick tree highlights the new gesture.
        Assert.Equal(87, GameObject.Find("Menu").GetComponentInChildren<SkillVisualiser.UISkillVisualiser>(true).gestureToHighlight);
        NoErrors();
    }

    [Fact]
    public void Job28_ReplayPlaysTheRecordedPiecesGesturesAndCamera()
    {
        var mc = StartRun();
        var replay = GlobalReplay.Instance;
        Assert.Equal(GlobalReplay.State.Recording, replay.state);
        var pieces = new List<string>();
        // Each spawned piece is recorded as id/rotation/position, so replayed spawns can be
        // compared with the originals.
        LevelOperations.Instance.subscribe<PartSpawned>(p => pieces.Add(p.handler.part.id + "/" + p.handler.rotation + "/" + p.handler.position));
        Player.Swipe.Run("3");
        Engine.Run(1.5f);
        Player.Swipe.Run("8");
        Engine.Run(3);
        Die();
        var recorded = pieces.ToList();
        int scored = LevelStats.Instance.score;
        // The last record holds gestures 3 and 8; its cameras are replaced by one change at 1 s,
        // so the replay's camera can be checked.
        var record = replay.getLastRecord();
        Assert.Equal(new[] { 3, 8 }, record.gesturator.Select(g => g.gesture));
        Assert.NotEmpty(recorded);
        var cam = new CameraSetup { distance = 40 };
        record.cameras = new[] { new CameraChange { cam = cam, time = 1, speed = 0.5f } };

        newGestures.Clear();
        pieces.Clear();
        // The replay runs until its state is Disabled, up to 20 s; it must raise the same
        // gestures, repeat the recorded pieces, leave twice the recorded score and include the
        // camera setup.
        EndGameController.instance.replay();
        Assert.Equal(GlobalReplay.State.Replaying, replay.state);
        Engine.RunUntil(() => replay.state == GlobalReplay.State.Disabled, 20);
        Assert.Equal(new[] { 3, 8 }, newGestures);
        // Only the tail of the replay's spawns, as long as the recording, is compared.
        Assert.Equal(recorded, pieces.Skip(pieces.Count - recorded.Count));
        Assert.Equal(2 * scored, LevelStats.Instance.score);
        Assert.Contains(cam, CircleCamera.Instance.setup.camera);
        // The replayed runner's death ends the run again.
        Die();
        Assert.True(Engine.RunUntil(() => EndGameController.instance.endMenu.gameObject.activeSelf, 2));
        NoErrors();
    }
}

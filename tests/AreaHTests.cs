/*
 * Tests the challenge flow and the trick tree by starting the game from a save written into
 * PlayerPrefs. StartTower writes a save JSON that marks the tutorial done and can add challenge
 * fields, then walks from the menu into the tutorial tower with generation off. Force sets the
 * current challenge directly and steps one frame so the checkers take it up. EnterState sends the
 * runner a PlayerStateChange carrying an animator state hash, which is how the tests fake tricks
 * and jumps. Record reads a challenge record by id from the JSON database, and its userData counts
 * how often that challenge was done.
 */
using System.Linq;
using Beldera.Challenges;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 15 (challenges) and 17 (the trick tree), with the rules they rest on.
public class AreaHTests : GameTest
{
    static string Active { get { return SceneManager.GetActiveScene().name; } }
    static Challenge Record(int id) { return JSONBaseManager.getDatabase<Challenge>().data[id]; }

    // The tower scene with the challenges, entered from the menu; the pieces stay off unless a test drops one.
    ChallengeManager StartTower(string data = "")
    {
        // data is spliced in after the first field, so it must start with a comma:
        // ",\"challengeId\":4" gives {"tutorialDoneKey":1,"challengeId":4}.
        PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1" + data + "}");
        StartGame();
        Assert.True(Engine.RunUntil(() => Active == Scenes.Menu));
        var loader = Singleton<Levels.LevelLoader, DontDestroyOnLoad>.Instance;
        Assert.True(Engine.RunUntil(() => !loader.black.IsActive()));
        loader.loadLevel(Scenes.Tutorial);
        Assert.True(Engine.RunUntil(() => Active == Scenes.Tutorial && Level.Exists));
        // No pieces fall unless a test drops one itself.
        Level.Instance.terrain.generate = false;
        Engine.Step(2);
        return ChallengeManager.instance;
    }

    // The challenge the save would hold, handed to the checkers on the next frame.
    static void Force(int id)
    {
        ChallengeManager.ActualChallengeId = id;
        // Bumping the time means each call leaves a different challenge time, even when the same
        // id is forced twice.
        ChallengeManager.LastChallengeTime++;
        Engine.Step(1);
    }

    static void EnterState(string state)
    {
        // Animator.StringToHash turns the state name into the int hash that PlayerStateChange
        // carries.
        LevelOperations.Instance.call(new PlayerStateChange(Animator.StringToHash(state)), Level.Instance.Mc.gameObject);
        Engine.Step(1);
    }

    [Fact]
    public void TheHeldChallengeShowsItsProgressPaysOnceAndANewOneComesOrTheBonusRenewsIt()
    {
        // The save holds challenge 4, set now, so the run starts already holding it.
        var manager = StartTower(",\"challengeId\":4,\"challengeTime\":" + System.DateTime.UtcNow.Ticks);
        var stay = Record(4);
        int coins = MoneyManager.GetMoneyAmount();
        var bar = Object.FindObjectOfType<UIChallengeVisualiser>();
        Assert.Contains("ChallengeName: Stand still for 10 s", Commands.Texts());

        Engine.Run(5);
        Assert.True(bar.visual.activeSelf);
        // After 5 of its 10 s the bar is about half full.
        Assert.InRange(bar.progressImage.fillAmount, 0.45f, 0.55f);
        Assert.True(Engine.RunUntil(() => manager.State == ChallengeManager.ChallengeState.WaitForChallenge, 6));
        // Finishing pays 40 once and counts one completion; a later ConfirmChallenge pays nothing
        // more.
        Assert.Equal(coins + 40, MoneyManager.GetMoneyAmount());
        Assert.Equal(1, stay.userData);
        manager.ConfirmChallenge(stay);
        Assert.Equal(coins + 40, MoneyManager.GetMoneyAmount());
        Engine.Run(2);
        // After 2 s the bar has shrunk away.
        Assert.True(bar.visual.transform.localScale.x < 0.01f);

        var challengeBonus = Bonusator.BonusManager.Instance.bonuses.First(b => b.handler is GetChallenge);
        var bonus = (GetChallenge)challengeBonus.handler;
        Assert.NotNull(challengeBonus.inGameSpawnObject);
        Assert.True(bonus.CanBeSpawned());
        // With newChallengeAfter at 0, a new challenge is drawn on the next frame, and the bonus
        // stops being spawnable while one is held.
        manager.newChallengeAfter = 0;
        Engine.Step(1);
        int next = ChallengeManager.ActualChallengeId;
        Assert.NotEqual(0, next);
        Assert.False(bonus.CanBeSpawned());
        string shown = manager.challengeText.text;
        // Running the bonus by hand replaces the held challenge, and the shown text changes a
        // frame later.
        bonus.action(challengeBonus, false);
        Assert.NotEqual(next, ChallengeManager.ActualChallengeId);
        Engine.Step(1);
        Assert.NotEqual(shown, manager.challengeText.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void EachCheckerTakesOnlyItsOwnKindAndCountsIt()
    {
        var manager = StartTower();
        // Marks Frontflip as bought, so challenges that need a bought trick can name it.
        TrickInfo.GetByName("Frontflip").userData = 1;
        int coins = MoneyManager.GetMoneyAmount();
        System.Func<bool> done = () => manager.State == ChallengeManager.ChallengeState.WaitForChallenge;

        // A combo of 10 tricks.
        Force(2);
        // Only the checker for the forced kind is enabled.
        Assert.Equal(new[] { "ComboChecker" }, manager.checkers.Where(c => c.enabled).Select(c => c.GetType().Name));
        for (int i = 0; i < 10; i++)
            EnterState("jump");
        Assert.True(done());
        // A trick 3 times (the bought Frontflip), then 2 in a row, then one from the top.
        Force(6);
        Assert.Equal("Frontflip", Record(6).Type.GetTrickPreviewName());
        for (int i = 0; i < 3; i++)
        {
            // The challenge is not done before each of the three tricks, only after the third.
            Assert.False(done());
            Engine.Run(0.5f);
            EnterState("frontflip");
        }
        Assert.True(done());
        Force(7);
        EnterState("frontflip");
        Assert.True(done());
        Force(3);
        EnterState("frontflip");
        Assert.False(done());
        EnterState("Idle");
        Engine.Step(1);
        Assert.True(done());
        // A Jump ending while a flat piece falls past the runner's head, just behind it.
        Force(8);
        // Part 1 dropped at column 26 gives the flat piece behind the runner that the comment
        // above describes.
        Level.Instance.terrain.generatePart(Parts.Instance.getPart(1), 0, 26);
        // The jump must start while NearMiss reports the piece passing.
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<NearMiss>().IsMissing(), 5));
        EnterState("jump");
        EnterState("Idle");
        Assert.True(Engine.RunUntil(done, 5));
        // A circle without turning, then 100 m.
        Swipe.Run("3");
        Force(5);
        Assert.True(Engine.RunUntil(done, 12));
        Force(1);
        Assert.True(Engine.RunUntil(done, 30));
        // Seven challenges paid 510 coins in total.
        Assert.Equal(coins + 80 + 70 + 90 + 100 + 60 + 60 + 50, MoneyManager.GetMoneyAmount());
        Assert.Empty(Errors);
    }

    [Fact]
    public void Job15_AJumpUnderAPieceThatThenLandsOnTheRunnerIsNoNearMiss()
    {
        var manager = StartTower();
        // A Jump under a piece that passes once another kind is held confirms nothing.
        Force(8);
        Level.Instance.terrain.generatePart(Parts.Instance.getPart(1), 0, 26);
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<NearMiss>().IsMissing(), 5));
        EnterState("jump");
        EnterState("Idle");
        // Forcing another kind while the piece passes drops the near miss, and the challenge is
        // still held.
        Force(1);
        Assert.True(Engine.RunUntil(() => !Object.FindObjectOfType<NearMiss>().IsMissing(), 5));
        Assert.Equal(ChallengeManager.ChallengeState.HaveChallenge, manager.State);
        Force(8);
        // This time the piece falls on the runner's own column, so it lands on the runner and
        // kills it.
        Level.Instance.terrain.generatePart(Parts.Instance.getPart(1), 0, Level.Instance.Mc.stepCorrected);
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<NearMiss>().IsMissing(), 5));
        EnterState("jump");
        EnterState("Idle");
        Assert.True(Engine.RunUntil(() => Level.Instance.Mc.GetComponent<LifeControl>().dead, 5));
        Engine.Run(0.5f);
        Assert.Equal(8, ChallengeManager.ActualChallengeId);
        // Challenge 8 is still held and was never counted.
        Assert.Equal(0, Record(8).userData);
    }

    [Fact]
    public void TheTrickTreeNavigatesPreviewsSellsATrickAndOffersALockedGesture()
    {
        // The save holds challenge 3, whose trick the tree opens with.
        PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1,\"challengeId\":3}");
        StartGame();
        Assert.True(Settled(Scenes.Menu));
        var tree = GameObject.Find("Menu").GetComponentInChildren<SkillVisualiser.UISkillVisualiser>(true);
        var menu = Object.FindObjectOfType<MenuOperations>();
        Engine.Run(1);

        // The challenge's trick, from anywhere (here the tower carousel), on a first opening: the tree opens with it
        // marked, and only the gestures above the level are locked.
        Commands.Click("Menu/Play");
        Commands.Click("ChallengeTrick");
        Engine.Run(1);
        Assert.Equal("tricks", menu.viewName);
        System.Func<string, SkillVisualiser.UIGesture> leaf = name => GameObject.Find(name).GetComponent<SkillVisualiser.UIGesture>();
        // Skill 87 is marked as the challenge's gesture; 83 is above the level and locked, while 8
        // is open.
        Assert.True(leaf("skill 87").InChallenge);
        Assert.True(leaf("skill 87").challengeIcon.activeSelf);
        Assert.False(leaf("skill 83").challengeIcon.activeSelf);
        Assert.True(leaf("skill 83").@lock.activeSelf);
        Assert.False(leaf("skill 8").@lock.activeSelf);
        Commands.Click("skill 8");
        Commands.Click("skill 87");
        Assert.True(GameObject.Find("Frontflip").GetComponent<Beldera.UI.UIListItem>().svgImages[0].gameObject.activeSelf);
        Commands.Run(new[] { "key", "Escape" });
        Commands.Run(new[] { "key", "Escape" });
        Commands.Click("skill 8");
        Commands.Click("skill 83");
        Commands.Click("Backflip");
        var preview = Object.FindObjectOfType<TrickPreview>();
        Assert.Equal("Backflip", preview.trickName);
        // The Backflip preview shows the terrain pieces 0 and 1 and a price of 500.
        Assert.Equal(new[] { 0, 1 }, preview.terrain);
        Assert.Contains("Price: ^ 500", Commands.Texts());

        // Its gesture is locked: the dialog tells what is missing and offers the purchase, which stays unpaid.
        Commands.Click("Buy");
        Assert.Contains(Commands.Texts(), t => t.StartsWith("text: You have to reach level 3.\n Need "));
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/confirm");
        Assert.Contains("label: Unlock gesture 83", Commands.Texts());
        Assert.Contains("price: 0.99 USD", Commands.Texts());
        // The purchase popup is left unpaid: gesture 83 stays locked and Backflip stays unbought.
        Commands.Click("UnlockGesture");
        Engine.Run(1);
        Assert.True(Gesturator.Gesture.GetByCode(83).resolveLocked());
        Assert.Equal(0, TrickInfo.GetByName("Backflip").userData);
        // Escape closes the popup and leaves the tree on the list.
        Commands.Run(new[] { "key", "Escape" });
        Assert.False(Popup.PopupWindow.isActive);
        Assert.True(tree.buyArea.gameObject.activeSelf);

        // At level 2 with the coins, the dialog sells the Frontflip.
        Beldera.Gameserver.GameserverManager.LocalUser.UpdateStatistics(new System.Collections.Generic.Dictionary<string, int> { { "TOTAL_SCORE", 2000 } });
        MoneyManager.SetForceMoney(350);
        Commands.Run(new[] { "key", "Escape" });
        Commands.Click("skill 87");
        Commands.Click("Frontflip");
        Commands.Click("Buy");
        Assert.Contains("text: Are you sure to buy Frontflip?", Commands.Texts());
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/confirm");
        Assert.Equal(50, MoneyManager.GetMoneyAmount());
        Assert.Equal(1, TrickInfo.GetByName("Frontflip").userData);
        Engine.Run(1);
        Assert.Contains("price: Achieved", Commands.Texts());

        // Back: to the gesture, to the root, to the menu.
        Commands.Run(new[] { "key", "Escape" });
        // Back on the gesture, the progress reads 50 %.
        Assert.Contains("Percent: 50%", Commands.Texts());
        Commands.Run(new[] { "key", "Escape" });
        Commands.Run(new[] { "key", "Escape" });
        Assert.Equal("home", menu.viewName);
        // Three Escapes lead back to the home view, and the Tricks object is gone.
        Assert.Null(GameObject.Find("Tricks"));

        // The bought trick is kept.
        Restart();
        Assert.Equal(1, TrickInfo.GetByName("Frontflip").userData);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASpecialPickTakesABoughtTrickKeepsItAcrossARestartOrDrawsAnotherChallenge()
    {
        PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1}");
        StartGame();
        var trick = Record(6);
        // emptyPicks counts how often the trick challenge was drawn with no trick to name.
        int marks = trick.emptyPicks;
        // Nothing bought: the trick challenge has no trick, so it is marked and another one is drawn.
        Force(6);
        Assert.Null(trick.Type.GetTrickPreviewName());
        Assert.Equal(marks + 1, trick.emptyPicks);
        int previous = ChallengeManager.ActualChallengeId;
        // Twenty draws in a row must never repeat the last one and must stay within the challenges
        // that need no bought trick.
        for (int i = 0; i < 20; i++)
        {
            // Never the marked one, the ones that need a bought trick (3, 7), nor the same one again.
            Assert.Contains(previous, new[] { 1, 2, 4, 5, 8 });
            ChallengeManager.RandomPickChallenge();
            Assert.NotEqual(previous, ChallengeManager.ActualChallengeId);
            previous = ChallengeManager.ActualChallengeId;
        }
        // Clearing the mark lets challenge 7 be forced; with nothing bought it names "missing
        // trick".
        trick.emptyPicks = 0;
        Force(7);
        Assert.Equal("missing trick", Record(7).Type.GetTrickPreviewName());

        TrickInfo.GetByName("Frontflip").userData = 1;
        Force(6);
        Assert.Equal("Frontflip", trick.Type.GetTrickPreviewName());
        Restart();
        // After a restart the held challenge, its time and its chosen trick all come back from the
        // save, and challenge 7 reuses that trick.
        Assert.Equal(6, ChallengeManager.ActualChallengeId);
        Assert.Equal(ChallengeManager.LastChallengeTime, ChallengeManager.ChallengeCustomTime);
        Assert.Equal("Frontflip", ChallengeManager.ChallengeCustomValue);
        Force(7);
        Assert.Equal("Frontflip", Record(7).Type.GetTrickPreviewName());
    }

    [Fact]
    public void EachKindNamesItsTargetAndItsRewardGrowsWithTheTimesDone()
    {
        PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1}");
        StartGame();
        TrickInfo.GetByName("Frontflip").userData = 1;
        var expected = new[] { "300 70", "12 100", "3 140", "30 60", "3 100", "4,Frontflip 90", "2x Frontflip 110", "1 60" };
        for (int id = 1; id <= 8; id++)
        {
            var challenge = Record(id);
            // Before any completion, the reward is the record's base reward.
            Assert.Equal(challenge.Type.reward, challenge.Type.GetReward());
            challenge.userData = 2;
            Force(id);
            // With userData 2, the second |-separated part of the name is the target, and the
            // reward has grown: challenge 1 shows target 300 and reward 70.
            Assert.Equal(expected[id - 1], challenge.Type.GetName().Split('|')[1] + " " + challenge.Type.GetReward());
        }
    }
}

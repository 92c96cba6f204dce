/*
 * Drives the game through its test engine to check coins, the wardrobe, the guide steps and
 * conditions, hints, an in-app purchase and trick data. Each test first brings the game to a
 * settled scene with Boot or BootToMenu, because managers and scene objects are looked up only
 * after the start. The tests then act through clicks or direct manager calls and assert on the
 * resulting state. Restart is used to show that what was written to PlayerPrefs or PersistData
 * comes back after a fresh start.
 */
using System;
using System.Threading;
using Beldera.Gameserver;
using Beldera.Guide;
using Beldera.InApp;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
using Beldera.Wearable2;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Area C: the JSON database, coins, the in-app store, the guide, the hints and the wardrobe.
public class AreaCTests : GameTest
{
    void Boot()
    {
        // Waits until the active scene is no longer the boot scene, then takes one more step so
        // objects on the new scene have finished their first frame before the test reads them.
        StartGame();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name != Scenes.Boot));
        Engine.Step(1);
    }

    static bool Shown(Component root, string child)
    {
        // Reads the child's own active flag, not whether it is visible in the hierarchy;
        // Transform.Find returns null for a missing child, so a wrong name throws instead of
        // returning false.
        return root.transform.Find(child).gameObject.activeSelf;
    }

    [Fact]
    public void CoinsAreEarnedSpentOnlyWhenEnoughAndKept()
    {
        Boot();
        MoneyManager.addCoins(120);
        // Traced: with 120 coins, a buy of 200 is refused and leaves 120, a buy of 100 leaves 20,
        // and ForceBuy of 50 is refused too; the 20 must still be there after Restart, so each
        // spend is stored.
        Assert.False(MoneyManager.buy(200));
        Assert.Equal(120, MoneyManager.GetMoneyAmount());
        Assert.True(MoneyManager.buy(100));
        Assert.False(MoneyManager.ForceBuy(50));
        Restart();
        Assert.Equal(20, MoneyManager.GetMoneyAmount());
    }

    // The menu, on a device whose tutorial is done.
    void BootToMenu()
    {
        // Stored progress with tutorialDoneKey set makes the start route to the menu rather than
        // the tutorial, so it has to be written before StartGame reads it.
        PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1}");
        StartGame();
        Assert.True(Settled(Scenes.Menu));
    }

    [Fact]
    public void WardrobeItemReplacesTheOneOnItsLayerIsKeptAndCountsForTheOutfit()
    {
        BootToMenu();
        var wardrobe = UnityEngine.Object.FindObjectOfType<WearableComponent>();
        // The wardrobe starts with 201 and 203 worn; after the clicks 201 is gone and 202 and 204
        // follow 203, so a new item takes an old one's place and goes to the end of the list.
        Assert.Equal(new[] { 201, 203 }, wardrobe.wearedIds);
        Engine.Run(1);
        Commands.Click("Menu/Wardrobe/Helmet");
        // The helmet alone does not earn the outfit achievement; only after the stamp is added as
        // well.
        Assert.False(GameserverManager.LocalUser.IsAchieved("OUTFIT"));
        Commands.Click("Menu/Wardrobe/Star stamp");
        Commands.Click("Menu/Wardrobe/Star stamp");
        Assert.Equal(new[] { 203, 202, 204 }, wardrobe.wearedIds);
        Assert.True(GameserverManager.LocalUser.IsAchieved("OUTFIT"));
        Assert.NotNull(wardrobe.materialToOverwrite.mainTexture);
        // The stamp turns about its middle; each repaint releases the texture it replaces.
        Assert.Equal(new Vector4(0.5f, 0.5f, 1, 1), wardrobe.processingMaterial.GetVector("_Center"));
        // The painted texture is kept to show that UpdateCloths destroys it; Unity's overloaded ==
        // reports a destroyed object as null, which is why the check is written as painted ==
        // null.
        var painted = wardrobe.materialToOverwrite.mainTexture;
        wardrobe.UpdateCloths();
        Assert.True(painted == null);
        // Saved when it changes, not only at the next save.
        Assert.True(WaitFor(() => PlayerPrefs.GetString(DataStoreConnector.key).Contains("[203,202,204]")));
        Restart();
        Engine.Step(1);
        Assert.Equal(new[] { 203, 202, 204 }, UnityEngine.Object.FindObjectOfType<WearableComponent>().wearedIds);
    }

    [Fact]
    public void GuideStepsShowWhenTheirConditionHoldsEndByTheirActionsAndAreKept()
    {
        BootToMenu();
        // Coins are forced to zero so the buy_trick step, which needs coins, cannot show until 300
        // are added.
        MoneyManager.SetForceMoney(0);
        var guide = UnityEngine.Object.FindObjectOfType<GuideManager>();
        Assert.True(Shown(guide, "welcome"));
        Commands.Click("Menu/Play");
        // Two steps give the guide time to react to Play, which ends the welcome step.
        Engine.Step(2);
        Assert.False(Shown(guide, "welcome"));
        Assert.False(Shown(guide, "buy_trick"));
        MoneyManager.addCoins(300);
        Engine.Step(1);
        Assert.True(Shown(guide, "buy_trick"));

        Restart();
        Assert.True(Settled(Scenes.Menu));
        guide = UnityEngine.Object.FindObjectOfType<GuideManager>();
        // The step that was showing before the restart shows again straight away, because the
        // reached step is kept in storage.
        Assert.True(Shown(guide, "buy_trick"));
        GameserverManager.LocalUser.UpdateStatistics(new System.Collections.Generic.Dictionary<string, int> { { "TOTAL_SCORE", 2000 } });
        Commands.Click("Menu/TrickButtons/TricksButton");
        Engine.Run(1);
        Commands.Click("Menu/Tricks/Tree/skill 8");
        Commands.Click("Menu/Tricks/Tree/skill 8/childs/skill 87");
        Commands.Click("Menu/Tricks/TrickList/content/Frontflip");
        // Buying Frontflip through the tree, its child node and the list is the action that ends
        // buy_trick, after which the stored guide_step is 2.
        Commands.Click("Menu/Tricks/BuyArea/Buy");
        Engine.Step(1);
        Assert.False(Shown(guide, "buy_trick"));
        Assert.Equal(2, PersistData.Instance.Get<int>("guide_step"));
        // A menu left for the tower leaves no manager behind for the guide's actions.
        Levels.LevelLoader.Instance.loadLevel(Scenes.Tutorial);
        Assert.True(Settled(Scenes.Tutorial));
        // guide still refers to the menu's manager; once the tutorial scene has settled it must be
        // gone from the static instances list.
        Assert.DoesNotContain(GuideManager.instances, m => ReferenceEquals(m, guide));
    }

    [Fact]
    public void HintBulbShowsTheNextTipEachLevelAndHidesItself()
    {
        Boot();
        // The bulb in the current HUD shows the first hint from the database after one step, then
        // hides itself by autoHideAfter plus two seconds.
        var first = GameObject.Find("HUD/HintBulb").GetComponent<HintBulb>();
        Engine.Step(1);
        var hints = JSONBaseManager.getDatabase<Hint>().ToArray();
        Assert.Equal(hints[0].text, first.text.text);
        Engine.Run(first.autoHideAfter + 2);
        Assert.False(first.gameObject.activeSelf);
        Levels.LevelLoader.Instance.loadLevel(Scenes.Tutorial);
        // Waits for a bulb that is a different object from the first, because the old one is
        // destroyed with its level; the new one must show the second hint.
        Assert.True(Engine.RunUntil(() => GameObject.Find("HUD/HintBulb") != null && GameObject.Find("HUD/HintBulb") != first.gameObject));
        Engine.Step(1);
        Assert.Equal(hints[1].text, GameObject.Find("HUD/HintBulb").GetComponent<HintBulb>().text.text);
    }

    [Fact]
    public void InAppProductIsOwnedOnlyAfterTheTestsOwnCallPaysIt()
    {
        Boot();
        const string id = "com.example.gestureall";
        // The product is built on an inactive object so that the connector's id and price text are
        // set before SetActive(true) runs its set-up.
        var go = Scenes.MakeInactive("Unlock all", null);
        var button = go.AddComponent<Button>();
        var connector = go.AddComponent<ProductConnector>();
        connector.productId = id;
        connector.priceText = Scenes.Make("Price", go.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        int completed = 0;
        connector.onPurchaseComplete.AddListener(() => completed++);
        go.SetActive(true);
        Assert.True(button.interactable);

        button.onClick.Invoke();
        // The first click starts a purchase that the test then cancels; nothing is owned or
        // stored, and with no purchase pending, completing it is refused.
        Engine.Run(2);
        Assert.False(IAPStoreManager.Instance.IsPurchased(id));
        UnityPurchasing.FailPurchaseForTests(PurchaseFailureReason.UserCancelled);
        Assert.False(IAPStoreManager.Instance.IsPurchased(id));
        Assert.False(PersistData.Instance.Get<bool>("iap_gestureall"));
        Assert.False(UnityPurchasing.CompletePurchaseForTests(id));

        button.onClick.Invoke();
        // The second click leaves a purchase pending, so completing it succeeds, fires
        // onPurchaseComplete exactly once, stores the flag and disables the button.
        Assert.True(UnityPurchasing.CompletePurchaseForTests(id));
        Assert.True(IAPStoreManager.Instance.IsPurchased(id));
        Assert.Equal(1, completed);
        Assert.True(PersistData.Instance.Get<bool>("iap_gestureall"));
        Assert.False(button.interactable);
    }

    [Fact]
    public void TrickUserPartSurvivesRestartAndFollowsServerData()
    {
        Boot();
        var db = JSONBaseManager.getDatabase<TrickInfo>();
        var trick = TrickInfo.GetByName("Backflip");
        // userData starts at 0; the value 1 must come back after Restart on the very same object,
        // so the database keeps its instances and restores their user part.
        Assert.Equal(0, trick.userData);
        trick.userData = 1;
        Restart();
        Assert.Same(trick, TrickInfo.GetByName("Backflip"));
        Assert.Equal(1, trick.userData);

        bool updated = false;
        db.onUpdated.AddListener(() => updated = true);
        // Writing [id, 0] under the database's uid as server data fires onUpdated and puts
        // userData back to 0.
        PersistData.Instance.Set(db.getUid(), new[] { trick.id, 0 }, true, Source.Server);
        Assert.True(updated);
        Assert.Equal(0, trick.userData);
    }

    [Fact]
    public void GuideConditionsFollowCoinsAndBoughtTricks()
    {
        BootToMenu();
        var guide = UnityEngine.Object.FindObjectOfType<GuideManager>();
        // The conditions sit on the guide object; MinMoneyCondition fails at 299 and holds at 300.
        var money = guide.GetComponent<MinMoneyCondition>();
        var notBought = guide.GetComponent<TrickPurchased>();
        var both = guide.GetComponent<MultiCondition>();

        MoneyManager.SetForceMoney(299);
        Assert.False(money.Result());
        MoneyManager.addCoins(1);
        Assert.True(money.Result());
        // TrickPurchased holds while Frontflip's userData is 0, and MultiCondition holds only
        // while both conditions do.
        Assert.True(notBought.Result());
        Assert.True(both.Result());
        TrickInfo.GetByName("Frontflip").userData = 1;
        Assert.False(notBought.Result());
        Assert.False(both.Result());
        // Puts the trick's user part back to 0 so the change does not outlast the test.
        TrickInfo.GetByName("Frontflip").userData = 0;
    }
}

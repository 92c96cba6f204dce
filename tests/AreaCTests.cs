using System;
using System.Threading;
using Beldera.Guide;
using Beldera.InApp;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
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
        StartGame();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name != Scenes.Boot));
        Engine.Step(1);
    }

    static bool Shown(Component root, string child)
    {
        return root.transform.Find(child).gameObject.activeSelf;
    }

    [Fact]
    public void CoinsAreEarnedSpentOnlyWhenEnoughAndKept()
    {
        Boot();
        MoneyManager.addCoins(120);
        Assert.False(MoneyManager.buy(200));
        Assert.Equal(120, MoneyManager.GetMoneyAmount());
        Assert.True(MoneyManager.buy(100));
        Assert.False(MoneyManager.ForceBuy(50));
        Restart();
        Assert.Equal(20, MoneyManager.GetMoneyAmount());
    }

    [Fact]
    public void WardrobeItemReplacesTheOneOnItsLayerAndIsKept()
    {
        Boot();
        var wardrobe = Scenes.AddWardrobe(new GameObject("Menu").transform);
        Engine.Step(1);
        Assert.Equal(new[] { 201, 203 }, wardrobe.wearedIds);
        wardrobe.setItem(202);
        wardrobe.setItem(204);
        Assert.Equal(new[] { 203, 202, 204 }, wardrobe.wearedIds);
        Assert.NotNull(wardrobe.materialToOverwrite.mainTexture);
        wardrobe.SaveCloths();
        Restart();
        wardrobe = Scenes.AddWardrobe(new GameObject("Menu").transform);
        Engine.Step(1);
        Assert.Equal(new[] { 203, 202, 204 }, wardrobe.wearedIds);
    }

    [Fact]
    public void GuideShowsStepsWhenTheirConditionHoldsAndKeepsTheStep()
    {
        Boot();
        var guide = Scenes.AddGuide(new GameObject("Menu").transform);
        Engine.Step(1);
        Assert.True(Shown(guide, "welcome"));
        guide.PerformActual();
        Engine.Step(2);
        Assert.False(Shown(guide, "welcome"));
        Assert.False(Shown(guide, "buy_trick"));
        MoneyManager.addCoins(300);
        Engine.Step(1);
        Assert.True(Shown(guide, "buy_trick"));

        Restart();
        guide = Scenes.AddGuide(new GameObject("Menu").transform);
        Engine.Step(1);
        Assert.True(Shown(guide, "buy_trick"));
        guide.PerformStep("welcome");
        Assert.True(Shown(guide, "buy_trick"));
        guide.PerformStep("buy_trick");
        Engine.Step(1);
        Assert.False(Shown(guide, "buy_trick"));
        Assert.Equal(2, PersistData.Instance.Get<int>("guide_step"));
        guide.ResetGuide();
        Assert.Equal(0, PersistData.Instance.Get<int>("guide_step"));
    }

    [Fact]
    public void HintBulbShowsTheNextTipEachLevelAndHidesItself()
    {
        Boot();
        var first = GameObject.Find("HUD/HintBulb").GetComponent<HintBulb>();
        Engine.Step(1);
        var hints = JSONBaseManager.getDatabase<Hint>().ToArray();
        Assert.Equal(hints[0].text, first.text.text);
        Engine.Run(first.autoHideAfter + 2);
        Assert.False(first.gameObject.activeSelf);
        Levels.LevelLoader.Instance.loadLevel(Scenes.Tutorial);
        Assert.True(Engine.RunUntil(() => GameObject.Find("HUD/HintBulb") != null && GameObject.Find("HUD/HintBulb") != first.gameObject));
        Engine.Step(1);
        Assert.Equal(hints[1].text, GameObject.Find("HUD/HintBulb").GetComponent<HintBulb>().text.text);
    }

    [Fact]
    public void InAppProductIsOwnedOnlyAfterTheTestsOwnCallPaysIt()
    {
        Boot();
        const string id = "com.example.gestureall";
        var go = Scenes.MakeInactive("Unlock all", null);
        var button = go.AddComponent<Button>();
        var connector = go.AddComponent<ProductConnector>();
        connector.productId = id;
        connector.priceText = Scenes.Make("Price", go.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        int completed = 0;
        connector.onPurchaseComplete2.AddListener(() => completed++);
        go.SetActive(true);
        Assert.True(button.interactable);

        button.onClick.Invoke();
        Engine.Run(2);
        Assert.False(IAPStoreManager.Instance.IsPurchased(id));
        UnityPurchasing.FailPurchaseForTests(PurchaseFailureReason.UserCancelled);
        Assert.False(IAPStoreManager.Instance.IsPurchased(id));
        Assert.False(PersistData.Instance.Get<bool>("iap_gestureall"));
        Assert.False(UnityPurchasing.CompletePurchaseForTests(id));

        button.onClick.Invoke();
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
        Assert.Equal(0, trick.userData);
        trick.userData = 1;
        Restart();
        Assert.Same(trick, TrickInfo.GetByName("Backflip"));
        Assert.Equal(1, trick.userData);

        bool updated = false;
        db.onUpdated.AddListener(() => updated = true);
        PersistData.Instance.Set(db.getUid(), new[] { trick.id, 0 }, true, Source.Server);
        Assert.True(updated);
        Assert.Equal(0, trick.userData);
    }

    [Fact]
    public void GuideConditionsFollowCoinsAndBoughtTricks()
    {
        Boot();
        var go = Scenes.MakeInactive("Conditions", null);
        var money = go.AddComponent<MinMoneyCondition>();
        money.minMoneyToContinue = 300;
        var bought = go.AddComponent<TrickPurchased>();
        bought.trickName = "Frontflip";
        bought.resultIfPurchased = true;
        var unknown = go.AddComponent<TrickPurchased>();
        unknown.trickName = "Moonwalk";
        var all = go.AddComponent<MultiCondition>();
        all.conditions = new GuideCondition[] { money, bought };
        go.SetActive(true);

        MoneyManager.addCoins(299);
        Assert.False(money.Result());
        MoneyManager.addCoins(1);
        Assert.True(money.Result());
        Assert.False(bought.Result());
        Assert.False(all.Result());
        TrickInfo.GetByName("Frontflip").userData = 1;
        Assert.True(all.Result());
        Assert.False(unknown.Result());
        all.conditions = new GuideCondition[0];
        Assert.True(all.Result());
        TrickInfo.GetByName("Frontflip").userData = 0;
    }
}

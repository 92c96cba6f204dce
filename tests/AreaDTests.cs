/*
 * Tests the server layer, sign-in, leaderboards, achievements, promo codes, analytics events,
 * prompts, profile pictures and the tester tool. The game runs against in-process servers:
 * PlayFabServer holds accounts, statistics, data, coupons and events, and TesterServer serves the
 * tester tool and images. The constructor and Dispose reset that shared static state and the
 * Facebook test sign-in, so no account, version override or device id carries into the next test.
 * Helpers start the game on the menu, sign in as a guest and read list rows, and each test asserts
 * on both the client's state and what the server recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.Gameserver;
using Beldera.Gameserver.Debugger;
using Beldera.Gameserver.GameService;
using Beldera.Gameserver.Model;
using Beldera.Persist;
using Beldera.UI;
using Confirmator;
using DebugServer;
using Facebook.Unity;
using Newtonsoft.Json;
using Player;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using User = Beldera.Gameserver.Model.User;

// Jobs 3 and 22-29: the server layer over the PlayFab stand-in, sign-in, boards, achievements, promo codes, events,
// prompts and links, and the tester tool over its stand-in server.
public class AreaDTests : GameTest, IDisposable
{
    /// <summary>
    /// Scene paths of the login form and of the menu's server buttons; a child name is appended for
    /// Commands.Click and GameObject.Find.
    /// </summary>
    const string Form = "PermanentContainer/LoginWindow/overlay/window/content/";
    const string Buttons = "Menu/Server/ServerButtons/";

    public AreaDTests()
    {
        PlayFabServer.Reset();
        FB.ResetForTest();
    }

    void IDisposable.Dispose()
    {
        // Undoes the statics a test may change, including the remote version and the device id
        // that some tests swap, before running Dispose.
        PlayFabServer.Reset();
        FB.ResetForTest();
        Scenes.RemoteVersion = null;
        SystemInfo.deviceUniqueIdentifier = "device-0001";
        Dispose();
    }

    static string Active { get { return SceneManager.GetActiveScene().name; } }
    static PersistData Persist { get { return Singleton<PersistData, DontDestroyOnLoad>.Instance; } }
    static ConfirmationManager Dialog { get { return ConfirmationManager.instance; } }
    /// <summary>
    /// Uses the last component of the type that is found; if none is found, Last throws
    /// InvalidOperationException.
    /// </summary>
    static T Shown<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().Last(); }
    static string[] Rows(UIListViewer list, int column)
    {
        // Reads one text column of every row in child order, so the result follows the displayed
        // order.
        return list.content.GetComponentsInChildren<UIListItem>().Select(r => r.texts[column].text).ToArray();
    }

    // A start on a device whose progress says the tutorial is done, so the game goes to the menu.
    void StartInMenu(string progress = "")
    {
        // progress is inserted inside the JSON object, so it must begin with a comma; for example,
        // ",\"gameCount\":25" gives {"tutorialDoneKey":1,"gameCount":25}.
        PlayerPrefs.SetString(DataStoreConnector.key, "{\"tutorialDoneKey\":1" + progress + "}");
        StartGame();
        Assert.True(Settled(Scenes.Menu));
    }

    static PlayFabServer.Player SignInAsGuest()
    {
        // Clicks the form's guest button, waits for authentication and returns the server account
        // whose id the client now holds.
        Commands.Click(Form + "guest");
        Assert.True(Engine.RunUntil(() => GameserverManager.IsAuthenticated));
        return PlayFabServer.Find(GameserverManager.LocalUser.id);
    }

    static Dictionary<string, float> ServerAchievements(PlayFabServer.Player p)
    {
        // Achievements are stored as one JSON object under the achievements key, mapping each key
        // to its progress, e.g. 0.5 for half done and 1 for done.
        return JsonConvert.DeserializeObject<Dictionary<string, float>>(p.Data["achievements"]);
    }

    [Fact]
    public void ServerProgressNewerVersionWinsAndAConflictInTheMenuAsks()
    {
        var account = PlayFabServer.AddPlayer("Ann", facebookId: "fb-1");
        account.Data["persist"] = "{\"tutorialDoneKey\":1,\"gameCount\":20}";
        account.Data["serverVersion"] = "6";
        account.Data["device"] = "99";
        FB.SignInForTest("fb-1");
        StartInMenu();
        // The account's version 6 is newer than anything on a fresh device, so the server progress
        // with gameCount 20 is taken and 6 is stored as the synced version.
        Assert.True(WaitFor(() => Persist.Get<int>("gameCount") == 20));
        Assert.Equal(6, PlayerPrefs.GetInt(PlayFabConnector.localVersionKey));

        // This device changed its progress (version 8) after syncing version 6; another device saved version 9.
        account.Data["persist"] = account.Data["persist"].Replace("20", "30");
        account.Data["serverVersion"] = "9";
        PlayerPrefs.SetInt(DataStoreConnector.versionKey, 8);
        FB.ResetForTest();
        // Here the start happens without Facebook, and signing in from the form afterwards makes
        // the conflict appear in the menu; the local 25 stays until the player chooses.
        StartInMenu(",\"gameCount\":25");
        FB.SignInForTest("fb-1");
        Commands.Click(Form + "facebook");
        Assert.True(Engine.RunUntil(() => Dialog.isActive && Dialog.header.text == "Progress not synchronised"));
        Assert.Equal(25, Persist.Get<int>("gameCount"));
        // The save and the load each may ask first; their dialogs put "Restore server version" on different buttons.
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/" + (Dialog.confirmText.text == "Restore server version" ? "confirm" : "cancel"));
        // Restoring takes the server's 30 and records 9 as the synced version.
        Assert.True(WaitFor(() => Persist.Get<int>("gameCount") == 30));
        Assert.Equal(9, PlayerPrefs.GetInt(PlayFabConnector.localVersionKey));
    }

    [Fact]
    public void WithSyncingDisabledProgressIsSentWithoutAsking()
    {
        // The account belongs to this device and both versions are 6, so the guest sign-in finds
        // nothing to resolve.
        var account = PlayFabServer.AddPlayer("Ann", deviceId: "device-0001");
        account.Data["persist"] = "{\"tutorialDoneKey\":1,\"gameCount\":20}";
        account.Data["serverVersion"] = "6";
        PlayerPrefs.SetInt(PlayFabConnector.localVersionKey, 6);
        PlayerPrefs.SetInt(DataStoreConnector.versionKey, 6);
        StartInMenu(",\"gameCount\":20");
        SignInAsGuest();
        Engine.Run(1f);

        // Another device saved version 9; this one changes its progress with syncing switched off.
        account.Data["serverVersion"] = "9";
        account.Data["device"] = "99";
        Commands.Click("Menu/Settings/StopSync");
        Persist.Set("gameCount", 25);
        Engine.SendApplicationMessage("OnApplicationFocus", false);
        // With sync stopped, losing focus sends the local 25 straight away as version 7, one past
        // this device's 6, over the server's 9, and no dialog opens.
        Assert.True(WaitFor(() => account.Data["serverVersion"] == "7"));
        Assert.Contains("\"gameCount\":25", account.Data["persist"]);
        Assert.False(Dialog.isActive);
    }

    [Fact]
    public void TheFormSignsInAndLaterStartsSignInSilentlyWithFacebook()
    {
        StartInMenu();
        Assert.NotNull(GameObject.Find(Form + "facebook"));
        Assert.False(GameserverManager.IsAuthenticated);
        var guest = SignInAsGuest();
        // The new guest account is tied to the device id.
        Assert.Equal("device-0001", guest.DeviceId);
        Assert.True(Engine.RunUntil(() => GameObject.Find(Form + "guest") == null));
        Assert.Null(GameObject.Find(Buttons + "FacebookConnected"));

        FB.SignInForTest("fb-7");
        // Connecting Facebook swaps the buttons and moves the client to the account with fb-7,
        // which then earns FACEBOOK at 1.
        Commands.Click(Buttons + "ConnectFacebook");
        Assert.True(Engine.RunUntil(() => GameObject.Find(Buttons + "FacebookConnected") != null));
        Assert.Null(GameObject.Find(Buttons + "ConnectFacebook"));
        var facebook = PlayFabServer.Players.Single(p => p.FacebookId == "fb-7");
        Assert.Equal(facebook.Id, GameserverManager.LocalUser.id);
        Assert.True(Engine.RunUntil(() => facebook.Data.ContainsKey("achievements")));
        Assert.Equal(1f, ServerAchievements(facebook)["FACEBOOK"]);

        StartInMenu();
        // A second start signs in without the form, because Facebook is still signed in for the
        // test.
        Assert.True(Engine.RunUntil(() => GameserverManager.IsAuthenticated));
        Assert.Equal(facebook.Id, GameserverManager.LocalUser.id);
        Assert.Equal("fb-7", GameserverManager.LocalUser.platformData[Platform.Facebook].id);
    }

    [Fact]
    public void TheUserIsKeptOnTheDeviceAndWhatChangedOfflineGoesAtTheNextSignIn()
    {
        StartInMenu();
        Assert.Equal(2, Beldera.Tetrun.Info.GetLevel());
        // Of the new player's 500 coins, 450 are spent; the offline data and the half-done OUTFIT
        // are kept locally until a sign-in.
        Assert.True(Beldera.Money.MoneyManager.buy(450));
        GameserverManager.LocalUser.UpdateUserData("offline", 40);
        GameserverManager.LocalUser.UpdateAchievement("OUTFIT", 0.5f);

        // A new player gets level 2 and 500 coins; after a restart the player is not new.
        Restart();
        Assert.True(Settled(Scenes.Menu));
        Assert.Equal(2001, GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE"));
        Assert.Equal(50, Beldera.Money.MoneyManager.GetMoneyAmount());
        Assert.True(GameserverManager.LocalUser.IsAchieved("LEVEL_2"));
        var me = SignInAsGuest();
        // The guest sign-in uploads what was kept offline; TOTAL_SCORE goes up as statistic 1, so
        // the server's 2001 matches the client's.
        Assert.True(Engine.RunUntil(() => me.Data.ContainsKey("offline") && me.Statistics.ContainsKey("1")));
        Assert.Equal("40", me.Data["offline"]);
        Assert.Equal(2001, me.Statistics["1"]);
        Assert.Equal(0.5f, ServerAchievements(me)["OUTFIT"]);
    }

    [Fact]
    public void BoardsRankTheServersStatisticsAndShowAPlayersProfile()
    {
        var ann = PlayFabServer.AddPlayer("Ann");
        var bob = PlayFabServer.AddPlayer("Bob");
        var cid = PlayFabServer.AddPlayer("Cid");
        // The assertions treat statistic 1 as the total score and statistic 3 as best combo.
        ann.Statistics["1"] = 50000;
        bob.Statistics["1"] = 20000;
        bob.Statistics["3"] = 17;
        cid.Statistics["1"] = 9000;
        var me = PlayFabServer.AddPlayer("Me", deviceId: "device-0001");
        PlayFabServer.AddFriend(me, bob);
        StartInMenu();
        SignInAsGuest();
        GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 12000 } });
        Engine.Step(2);
        Commands.Click(Buttons + "Profile");
        Assert.Equal("Me", Popup.PopupWindow.instance.headerText.text);
        // Me at 12000 is shown as progress toward the next level threshold, 18000.
        Assert.Equal("12000 / 18000", Shown<UIStatsWindow>().progressCounter.text);

        Commands.Click(Buttons + "Leaderboards");
        Engine.Run(1f);
        var board = Shown<LeaderboardViewer>();
        Assert.True(Engine.RunUntil(() => Rows(board.viewer, 0).Length == 4));
        // Ranked by statistic 1: Ann 50000, Bob 20000, Me 12000, Cid 9000; the player's own name
        // is in bold, and levels follow from score, 50000 giving level 6, 20000 level 4, and 12000
        // and 9000 level 3.
        Assert.Equal(new[] { "Ann", "Bob", "<b>Me</b>", "Cid" }, Rows(board.viewer, 0));
        Assert.Equal(new[] { "level 6", "level 4", "level 3", "level 3" }, Rows(board.viewer, 1));
        Assert.Equal(new[] { "1", "2", "3", "4" }, Rows(board.viewer, 2));

        // Clicking Bob's row opens his profile, recognised by level 4, and his statistic 3 is
        // shown as BEST_COMBO 17.
        board.viewer.content.GetComponentsInChildren<UIListItem>()[1].buttons[0].onClick.Invoke();
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIStatsWindow>().Any(w => w.currentLevel.text == "4")));
        var profile = Shown<UIStatsWindow>();
        Assert.Equal("Bob", Popup.PopupWindow.instance.headerText.text);
        Assert.Equal("17", profile.stats.Single(s => s.key == "BEST_COMBO").value.text);

        Popup.PopupWindow.instance.Hide();
        Engine.Run(1f);
        Commands.Click(Buttons + "Friends");
        var friends = Shown<FriendlistViewer>();
        // The friends list holds only Bob, the one friend added to Me on the server.
        Assert.True(Engine.RunUntil(() => Rows(friends.viewer, 0).Length == 1));
        Assert.Equal("Bob", Rows(friends.viewer, 0)[0]);
        Assert.Equal("level 4", Rows(friends.viewer, 1)[0]);
    }

    [Fact]
    public void AchievementsAreSentAndShownAchievedFirst()
    {
        StartInMenu();
        var me = SignInAsGuest();
        var outfit = new GameObject("outfit").AddComponent<AchievementInvoker>();
        outfit.key = "OUTFIT";
        outfit.steps = 4;
        // Two of four steps reach the server as OUTFIT 0.5.
        outfit.SetCount(2);
        GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 40000 } });
        GameserverManager.LocalUser.UpdateUserData("skill", 60);
        // A total of 40000 and skill 60 are set before Check, so LevelAchievements awards what
        // these values reach, SKILL_50 among them.
        UnityEngine.Object.FindObjectOfType<LevelAchievements>().Check();
        GameserverManager.LocalUser.UpdateAchievement("REACH_FLOOR_3", 1); // as the tower's SceneSet awards it

        Commands.Click(Buttons + "Achievements");
        var viewer = Shown<AchievementsViewer>();
        // Achieved entries come first, then open ones with their description in place of the
        // status.
        Assert.Equal(new[] { "Newcomer", "Climber", "Trickster", "Going up", "Master", "Dressed up", "Among friends", "High rise" }, Rows(viewer.viewer, 0));
        Assert.Equal(new[] { "Achieved", "Achieved", "Achieved", "Achieved", "Learn every trick", "Wear a full outfit", "Sign in with Facebook", "Reach floor 9" }, Rows(viewer.viewer, 1));
        // Five keys reach the server: OUTFIT and the four that were achieved.
        Assert.True(Engine.RunUntil(() => me.Data.ContainsKey("achievements") && ServerAchievements(me).Count == 5));
        Assert.Equal(0.5f, ServerAchievements(me)["OUTFIT"]);
        Assert.Equal(1f, ServerAchievements(me)["SKILL_50"]);
        Assert.Equal("60", me.Data["skill"]);
    }

    [Fact]
    public void APromoCodeIsRedeemedOnceAndThenRefused()
    {
        // The coupon redeems once: the first pass reports Success naming 500 coins, the second
        // reports the server's not-found error, and the account ends with exactly one coins_500
        // item.
        PlayFabServer.AddCoupon("SPRING", "coins_500", "500 coins");
        StartInMenu();
        var me = SignInAsGuest();
        for (int i = 0; i < 2; i++)
        {
            Commands.Click(Buttons + "PromoCode");
            var window = Shown<PromoCodeWindow>();
            window.input.text = "SPRING";
            window.button.onClick.Invoke();
            // The button stays disabled while the request is out and is enabled again when the
            // result dialog opens.
            Assert.False(window.button.interactable);
            Assert.True(Engine.RunUntil(() => Dialog.isActive && window.button.interactable));
            Assert.Equal(i == 0 ? "Success" : "Error", Dialog.header.text);
            Assert.Contains(i == 0 ? "500 coins" : "Coupon code not found", Dialog.text.text);
            Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/ok");
            Engine.Run(1f);
        }
        Assert.Equal("coins_500", me.Inventory.Single().ItemId);
    }

    [Fact]
    public void EventsAndStatisticsReachTheServerWithTheirValues()
    {
        // The analytics user ids are cleared so the end of the test can show that only the server
        // account id is set.
        UnityEngine.Analytics.Analytics.userIds.Clear();
        StartInMenu();
        GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 3000 } });
        var me = SignInAsGuest();
        Assert.True(Engine.RunUntil(() => me.Statistics.ContainsKey("1")));
        Assert.Equal(3000, me.Statistics["1"]);

        GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "best_combo", 12 }, { "TOTAL_SCORE", 2500 } });
        // A code typed into the promo code window goes to the server as an event.
        Commands.Click(Buttons + "PromoCode");
        Commands.Set("PermanentContainer/PopupWindow/window/scroll/content/promocode(Clone)/code", "SPRING");
        Engine.Step(2);
        Assert.Equal(12, me.Statistics["3"]);
        // Statistics only rise: after 3000 is uploaded, sending 2500 leaves both statistic 1 and
        // the client's TOTAL_SCORE at 3000, while best_combo 12 lands as statistic 3.
        Assert.Equal(3000, me.Statistics["1"]);
        Assert.Equal(3000, GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE"));
        var e = me.Events.Single(x => x.EventName == "promo_code_entered");
        Assert.Equal("SPRING", e.Body["code"]);
        Commands.Click("PermanentContainer/PopupWindow/window/close");

        FB.SignInForTest("fb-3");
        Commands.Click(Buttons + "ConnectFacebook");
        Assert.True(Engine.RunUntil(() => GameserverManager.LocalUser.platformData.ContainsKey(Platform.Facebook)));
        // Linking Facebook afterwards does not add a second analytics user id.
        Assert.Equal(new[] { me.Id }, UnityEngine.Analytics.Analytics.userIds);
    }

    [Fact]
    public void PromptsComeWhenTheirConditionsHoldAndOpenTheStoreTheUrlOrTheShare()
    {
        Scenes.RemoteVersion = 101;
        StartInMenu(",\"gameCount\":61");
        // A remote version of 101 makes the update prompt appear at start; confirming opens the
        // store page for the app's identifier.
        Assert.True(Engine.RunUntil(() => Dialog.overlay.gameObject.activeSelf && Dialog.header.text == "Update available"));
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/confirm");
        Assert.Equal(new[] { "market://details?id=" + Application.identifier }, Application.OpenedUrls);
        var me = SignInAsGuest();
        var rating = UnityEngine.Object.FindObjectOfType<CheckUserRate>();
        rating.minutesAfterStartup = 0;
        PlayerPrefs.SetInt("periodic_rate", 1);
        // With zero delay and the periodic key set, Check shows the rate window; five stars lead
        // to a thank-you prompt whose confirm also opens the store page.
        rating.Check();
        Shown<RateWindow>().transform.Find("5stars").GetComponent<Button>().onClick.Invoke();
        Assert.True(Engine.RunUntil(() => Dialog.overlay.gameObject.activeSelf && Dialog.header.text == "Thank you for rate!"));
        Commands.Click("PermanentContainer/ConfirmationManager/overlay/window/confirm");
        Assert.Contains("market://details?id=", Application.OpenedUrls.Last());
        Assert.Equal(5, Persist.Get<int>("userRate"));
        Engine.Run(1f);
        // The rating is stored as 5 and sent as two events in order; a later Check shows nothing.
        Assert.Equal(new[] { "user_rate", "user_rate_publish" }, me.Events.Select(x => x.EventName));
        rating.Check();
        Assert.False(Popup.PopupWindow.isActive);

        Commands.Click(Buttons + "Website");
        Assert.Equal("https://www.beldera.com", Application.OpenedUrls.Last());

        var result = GameObject.Find(Buttons + "ShareResult").GetComponent<TMP_Text>();
        Commands.Click(Buttons + "Share");
        // Sharing fails while Facebook is not signed in and succeeds once it is, sharing the
        // website link.
        Assert.Equal("Sharing failed", result.text);
        FB.SignInForTest("fb-9");
        Commands.Click(Buttons + "Share");
        Assert.Equal("Shared, thank you!", result.text);
        Assert.Equal("https://www.beldera.com/", FB.SharedLinks.Single().ToString());
    }

    [Fact]
    public void TheTesterToolReportsVotesAndSendsScreenshots()
    {
        // The debugger address and the screen size are global, so they are saved here and restored
        // in finally even when an assertion fails.
        var settings = DebuggerSettings.Instance;
        var address = settings.serverAddress;
        int width = Screen.width, height = Screen.height;
        using (var server = TesterServer.StartOnFreePort())
        {
            try
            {
                settings.serverAddress = server.Address;
                // A 64 by 48 screen gives the screenshot a known width to check at the end.
                Screen.SetResolution(64, 48, true);
                server.AddTester("device-0001", "Tess");
                server.AddCategory("Gameplay");
                PlayFabServer.AddPlayer("Tess", deviceId: "device-0001");
                Scenes.TesterTool = true;
                StartInMenu();
                SignInAsGuest();
                var debugger = Debugger.Instance;
                Assert.True(WaitFor(() => debugger.loginInfo != null && debugger.loginInfo.allowed));
                // Running 10.5 seconds lets the session be reported, after which the server counts
                // one session.
                Engine.Run(10.5f);
                Assert.True(WaitFor(() => server.Testers[0].sessions == 1));

                Commands.Click("Debugger/screenshot");
                Assert.True(WaitFor(() => ScreenhotManager.instance.screenshotCount.text == "1"));
                UIReportCategory category = null;
                // The category view is reached through the report button each time, because it has
                // to be opened again before it lists the new report.
                Action openCategory = () =>
                {
                    Commands.Click("Debugger/reportBug");
                    var categories = Shown<UIReportCategories>();
                    Assert.True(WaitFor(() => Rows(categories.categoriesList, 0).SequenceEqual(new[] { "Gameplay" })));
                    categories.categoriesList.content.GetComponentInChildren<UIListItem>().buttons[0].onClick.Invoke();
                    category = Shown<UIReportCategory>();
                };
                openCategory();
                category.transform.Find("addReport").GetComponent<Button>().onClick.Invoke();
                var add = Shown<UIReportAdd>();
                add.nameField.text = "Stuck";
                add.descritpionField.text = "Runner <stuck> at floor 3";
                add.btn.onClick.Invoke();
                Assert.True(WaitFor(() => server.Reports.Count == 1));
                var report = server.Reports[0];
                // The report carries the tester's name, category 1 and the one screenshot taken.
                Assert.Equal(new object[] { "Stuck", "Tess", 1, 1 }, new object[] { report.name, report.author, report.category, report.screenshots.Count });
                Engine.Run(1.5f);
                openCategory();
                Assert.True(WaitFor(() => Rows(category.buglist, 0).SequenceEqual(new[] { "Stuck" })));
                var row = category.buglist.content.GetComponentInChildren<UIListItem>();
                // Button 1 of a row votes and button 0 opens the detail, whose description comes
                // back with its angle brackets unchanged.
                row.buttons[1].onClick.Invoke();
                Assert.True(WaitFor(() => report.votes.SequenceEqual(new[] { "Tess" })));
                row.buttons[0].onClick.Invoke();
                var detail = Shown<UIReportDetail>();
                Assert.True(WaitFor(() => detail.description.text == "Runner <stuck> at floor 3"));
                detail.screenshots.content.GetComponentInChildren<UIListItem>().buttons[0].onClick.Invoke();
                var shot = Shown<ScreenshotViewer>();
                Assert.True(WaitFor(() => shot.destination.sprite != null));
                Assert.Equal(64, shot.destination.sprite.texture.width);

                SystemInfo.deviceUniqueIdentifier = "device-0002";
                StartGame();
                // A device id the tester server does not know makes a new start ask the engine to
                // quit.
                Assert.True(WaitFor(() => Engine.QuitRequested));
            }
            finally
            {
                Scenes.TesterTool = false;
                settings.serverAddress = address;
                Screen.SetResolution(width, height, true);
            }
        }
    }

    [Fact]
    public void AUserFromTheServerTakesLinkedAccountsStatisticsAndData()
    {
        StartGame();
        // The Google Play link fills the GameService slot as AndroidData, the fb_id value f-2 from
        // data takes the Facebook slot, and the linked f-1 is what GetUserData returns for fb_id.
        var profile = new PlayerProfileModel
        {
            PlayerId = "P1",
            LinkedAccounts = new List<LinkedPlatformAccountModel>
            {
                new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.GooglePlay, PlatformUserId = "g-1" },
                new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Facebook, PlatformUserId = "f-1" },
            },
            Statistics = new List<StatisticModel> { new StatisticModel { Name = "1", Value = 5000 }, new StatisticModel { Name = "name", Value = 3 } },
        };
        var data = new[] { "achievements={\"LEVEL_2\":1,\"LEVEL_5\":0.5}", "skill=40", "fb_id=f-2" }
            .ToDictionary(s => s.Split('=')[0], s => new UserDataRecord { Value = s.Substring(s.IndexOf('=') + 1) });
        var user = User.FromPlayFab(profile, data);
        Assert.IsType<AndroidData>(user.platformData[Platform.GameService]);
        Assert.Equal("g-1", user.platformData[Platform.GameService].id);
        Assert.Equal("f-2", user.platformData[Platform.Facebook].id);
        Assert.Equal("f-1", user.GetUserData("fb_id"));
        // Only statistic 1 maps to a known name, TOTAL_SCORE; an unknown name is dropped, and
        // LEVEL_5 at 0.5 is not counted, so the count is 1.
        Assert.Equal(new[] { "TOTAL_SCORE" }, user.statistic.Keys);
        Assert.True(user.IsAchieved("LEVEL_2"));
        Assert.Equal(1, user.GetAchievementCount());

        // A given name is kept, and with neither a name nor an id the fallback is fixed; with only
        // an id, the generated nick depends on the id alone and is the same for a null or an empty
        // name.
        Assert.Equal("Ann", User.ValidateUsername("Ann", "P1"));
        Assert.Equal("Mr. Incognito", User.ValidateUsername("", null));
        var nick = User.ValidateUsername(null, "P1");
        Assert.Equal(nick, User.ValidateUsername("", "P1"));
        Assert.NotEqual(nick, User.ValidateUsername("", "P2"));
    }

    [Fact]
    public void APictureComesFromTheAvatarElseFacebookElseTheTintedDefault()
    {
        using (var server = TesterServer.StartOnFreePort())
        {
            server.Screenshots.Add(("avatar", new Texture2D(16, 16).EncodeToPNG()));
            StartInMenu();
            var image = new GameObject("picture").AddComponent<Image>();
            var player = new PlayerProfileModel { PlayerId = "P1" };
            // With no avatar URL and no Facebook link, the default sprite is tinted with a colour
            // derived from the player id, and the colour is the same on every call.
            player.LoadProfileImage(image);
            Assert.NotNull(image.sprite);
            Assert.Same(GameserverSettings.Instance.defaultUserImage, image.sprite);
            Assert.Equal(GameserverSettings.GetUserColorByName("P1"), image.color);
            Assert.Equal(GameserverSettings.GetUserColorByName("P1"), GameserverSettings.GetUserColorByName("P1"));

            player.AvatarUrl = server.Address + "/debug/screenshot/1";
            player.LinkedAccounts = new List<LinkedPlatformAccountModel> { new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Facebook, PlatformUserId = "f-1" } };
            player.LoadProfileImage(image);
            // With a URL set, the image turns black while loading and white once the 16-pixel
            // texture has arrived.
            Assert.Equal(Color.black, image.color);
            Assert.True(WaitFor(() => image.color == Color.white));
            Assert.Equal(16, image.sprite.texture.width);

            Application.internetReachability = NetworkReachability.NotReachable;
            Engine.Run(1.5f);
            player.AvatarUrl = null;
            // With the network unreachable and no avatar URL, the image stays black.
            player.LoadProfileImage(image);
            Engine.Run(0.5f);
            Assert.Equal(Color.black, image.color);
        }
    }

    [Fact]
    public void APeriodicActionWaitsItsFirstPeriodAndThenItsPeriod()
    {
        var check = Scenes.MakeInactive("check", null).AddComponent<CheckIfUserSignedIn>();
        int runs = 0;
        // The check keeps its time stamp under "periodic_" plus prefsKey.
        check.prefsKey = "test";
        check.minDisplayPeriodInSeconds = 3600;
        check.firstDisplayPeriodInSeconds = 600;
        check.action = new UnityEngine.Events.UnityEvent();
        check.action.AddListener(() => runs++);
        // Unix seconds for comparing with the stored stamp; the range of plus or minus 5 allows
        // for the clock moving during the test.
        int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        check.Check();
        Assert.Equal(0, runs);
        // The first call does not run; it stores now minus 3000, so the first run comes after 600
        // seconds (3600 minus 3000).
        Assert.InRange(PlayerPrefs.GetInt("periodic_test"), now - 3000 - 5, now - 3000 + 5);
        // A stamp 3601 seconds old makes the next call run once, and that run resets the stamp so
        // the following call does not run.
        PlayerPrefs.SetInt("periodic_test", now - 3601);
        check.Check();
        check.Check();
        Assert.Equal(1, runs);
    }
}

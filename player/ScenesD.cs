/*
 * Builds area D's objects in code: the connection and login window, the menu's server checks,
 * popups and buttons, and an optional tester tool. Each Add method creates its objects inactive,
 * fills their fields and then activates them, so components start with their references already
 * set. Popup contents come from PrefabD, which uses a prefab found under Resources or else builds
 * one with a Build method. Prefabs are built in dependency order, because each window's fields
 * point at components of windows built before it. Buttons on popup contents are wired through
 * CallD and ButtonCall, so that a shown copy calls its own components.
 */
using System;
using System.Linq;
using Beldera.Gameserver;
using Beldera.Gameserver.Debugger;
using Beldera.Persist;
using Beldera.UI;
using Popup;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    // Area D's objects as the scenes hold them: the connection, the login window and the server's connector of
    // PersistData (permanent scene); the profile, boards, achievements, promo code, rating, share and links (menu
    // scene); the tester tool (permanent scene, when the player starts with --tester).
    public static partial class Scenes
    {
        // Set by the player's --tester option.
        public static bool TesterTool;
        // Set by the player's --remote-version option: the newest version, as the remote settings hand it to the menu.
        public static int? RemoteVersion;

        // A button's persistent call as a scene file stores it: a target and its method. The target is re-pointed
        // when the object is copied (a popup shows a copy of its content), so a copy calls its own parts.
        public class ButtonCall : MonoBehaviour
        {
            /// <summary>
            /// Read only when the button is clicked, so it may be assigned after AddComponent has
            /// already run Awake.
            /// </summary>
            public Component target;
            /// <summary>
            /// Name of a method that Component.SendMessage looks up at click time on every script
            /// of the target's GameObject.
            /// </summary>
            public string method;

            void Awake()
            {
                // A runtime listener, added on every Awake, so each instance and each copy gets
                // its own, bound to its own fields.
                GetComponent<Button>().onClick.AddListener(() => target.SendMessage(method));
            }
        }

        // Permanent scene, under the PermanentContainer root: the connection (it starts the sign-in), the analytics, the
        // nicknames of players without a name, and the login window with a button per platform.
        public static void AddPermanentD(Transform root)
        {
            // The components below are added before the object is switched on, so their Awake
            // waits until the SetActive call further down.
            var connection = MakeInactive("Connection", root);
            connection.AddComponent<Connection>();
            connection.AddComponent<UserAnalytics>();
            // Eight names joined by semicolons, as one string.
            connection.AddComponent<NicknameGenerator>().defaultNames = "Runner;Climber;Jumper;Flipper;Dasher;Spinner;Roller;Vaulter";

            var login = MakeInactive("LoginWindow", root);
            var window = login.AddComponent<LoginWindowManager>();
            // The connector is read from the same object as the LoginWindowManager, and its
            // buttons are filled below.
            var form = login.GetComponent<GameserverConnector>();
            window.animationSpeed = 10f;
            window.overlay = Ui("overlay", login.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            window.window = Ui("window", window.overlay.transform);
            window.spinner = Label("spinner", window.window, "Signing in...").gameObject;
            var content = Ui("content", window.window);
            window.content = content.gameObject;
            Label("header", content, "Sign in to keep your progress and see your friends");
            // One button per platform. For example, Platform.Facebook gets the object "facebook"
            // labelled "Facebook", and Platform.Android gets "guest" labelled "Play as guest". No
            // onClick is passed here, so the connector handles the click through its buttons list.
            form.buttons = new[] { Platform.Facebook, Platform.Android }.Select(p => new GameserverConnector.PlatformButton
            {
                platform = p,
                button = UiButton(p == Platform.Facebook ? "facebook" : "guest", content, null, p == Platform.Facebook ? "Facebook" : "Play as guest").GetComponent<Button>()
            }).ToArray();
            // "Not now" calls the window's cancelHitted.
            UiButton("cancel", content, window.cancelHitted, "Not now");
            // Both the spinner and the content start hidden, and the window shows one of them when
            // it runs.
            window.spinner.SetActive(false);
            content.gameObject.SetActive(false);

            // The settings asset's picture for players without one: a blank placeholder.
            GameserverSettings.Instance.defaultUserImage = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            // Switched on only after every field above is set.
            connection.SetActive(true);
            login.SetActive(true);
            // The tester tool goes under the same root, after the login window is active.
            if (TesterTool)
                AddTesterTool(root);
        }

        // Permanent scene: PlayFabConnector on the (still inactive) PersistData object, to stand in
        // PersistData.connectors after DataStoreConnector.
        public static PlayFabConnector AddServerConnector(GameObject persist)
        {
            return persist.AddComponent<PlayFabConnector>();
        }

        // Menu scene: the server's checks and prompts, and the buttons that open the profile, the boards, the
        // achievements and the promo code in the popup.
        public static void AddMenuD(Transform root)
        {
            // All checks and buttons hang under "Server", which is switched on only near the end
            // of this method.
            var server = MakeInactive("Server", root);
            server.AddComponent<MenuConsitenceCheck>();
            var levels = server.AddComponent<LevelAchievements>();
            // With checkOnStart, the levels are checked when the component starts, not only when
            // called. LEVEL_2 is tied to level 2 and LEVEL_5 to level 5.
            levels.checkOnStart = true;
            levels.achievements = new[] { new LevelAchievements.LevelAchievementSetup { key = "LEVEL_2", level = 2 }, new LevelAchievements.LevelAchievementSetup { key = "LEVEL_5", level = 5 } };
            var skill = server.AddComponent<AchievementsByUserData>();
            // The thresholds compare the user data value stored under "skill": 50 for SKILL_50 and
            // 100 for SKILL_100.
            skill.userDataKey = "skill";
            skill.achievements = new[] { new AchievementsByUserData.AchievementSetup { key = "SKILL_50", value = 50 }, new AchievementsByUserData.AchievementSetup { key = "SKILL_100", value = 100 } };
            var facebook = server.AddComponent<AchievementInvoker>();
            facebook.key = "FACEBOOK";
            var trigger = server.AddComponent<GameserverEventTrigger>();
            // When the trigger sees a Facebook sign-in, it calls Unlock on the FACEBOOK
            // achievement.
            trigger.eventToWatch = GameserverEventTrigger.Actions.OnSignedInFacebook;
            trigger.actions.AddPersistentListener(facebook.Unlock);
            var update = server.AddComponent<CheckForUpdate>();
            update.playStoreLink = "market://details?id=" + Application.identifier;
            update.appStoreLink = "itms-apps://itunes.apple.com/app/idAPP_STORE_ID";
            var links = server.AddComponent<URLinker>();

            // The profile is built first because both boards take it as their user detail prefab.
            // It then receives both boards, so this order is needed.
            var profile = PrefabD("ui/profile", BuildProfile).GetComponent<UIStatsWindow>();
            var leaderboard = PrefabD("ui/leaderboard", p => BuildBoard(p, false, profile));
            var friends = PrefabD("ui/friends", p => BuildBoard(p, true, profile));
            profile.leaderboardsViewer = leaderboard;
            profile.friendsViewer = friends;
            var achievements = PrefabD("ui/achievements", BuildAchievements);
            var promo = PrefabD("ui/promocode", BuildPromoCode);
            var rate = PrefabD("ui/rate", BuildRate);

            var rating = server.AddComponent<CheckUserRate>();
            rating.prefsKey = "rate";
            // 3 × 24 × 3600 = 259200 seconds, which is three days.
            rating.minDisplayPeriodInSeconds = 3 * 24 * 3600;
            rating.action = new UnityEvent();
            // The listener looks up PopupWindow.instance when the check fires, not now.
            rating.action.AddPersistentListener(() => PopupWindow.instance.ShowPopup(rate, "Rate the game", false));
            var signIn = server.AddComponent<CheckIfUserSignedIn>();
            signIn.prefsKey = "signin";
            // 24 × 3600 = 86400 seconds, which is one day.
            signIn.minDisplayPeriodInSeconds = 24 * 3600;
            signIn.action = new UnityEvent();
            // Opens the login window through its static instance, with both arguments null.
            signIn.action.AddPersistentListener(() => LoginWindowManager.loginInstance.ShowLogin(null, null));

            var buttons = Ui("ServerButtons", server.transform);
            UiButton("Profile", buttons, () => PopupWindow.instance.ShowPopup(profile.gameObject, "Profile", true), "Profile");
            UiButton("Leaderboards", buttons, () => PopupWindow.instance.ShowPopup(leaderboard, "Leaderboards", true), "Leaderboards");
            UiButton("Friends", buttons, () => PopupWindow.instance.ShowPopup(friends, "Friends", true), "Friends");
            UiButton("Achievements", buttons, () =>
            {
                // The skill thresholds are checked against the current user data before the list
                // opens, so a newly earned SKILL achievement already shows as achieved.
                skill.Check();
                PopupWindow.instance.ShowPopup(achievements, "Achievements", true);
            }, "Achievements");
            UiButton("PromoCode", buttons, () => PopupWindow.instance.ShowPopup(promo, "Promo code", true), "Promo code");
            UiButton("Website", buttons, () => links.openUrl("https://www.beldera.com"), "Website");
            // The connector is looked up at click time, on the object that holds the current login
            // instance.
            var connect = UiButton("ConnectFacebook", buttons, () => LoginWindowManager.loginInstance.GetComponent<GameserverConnector>().SignIn(Platform.Facebook), "Connect Facebook");
            // The two PlatformStatusEnablers pair up: the button is set not to show once signed
            // in, while the label keeps the component's default setting.
            connect.gameObject.AddComponent<PlatformStatusEnabler>().showIfSigned = false;
            var connected = Label("FacebookConnected", buttons, "Facebook connected");
            connected.gameObject.AddComponent<PlatformStatusEnabler>();

            var share = server.AddComponent<FacebookShare>();
            share.shareLink = "https://www.beldera.com";
            share.shareTitle = "Climb the tower with me";
            share.shareDescription = "How high can you get?";
            share.shareImage = "https://www.beldera.com/share.png";
            // Starts with no text, and only the share callbacks below write to it.
            var shareResult = Label("ShareResult", buttons);
            share.onSuccess = new UnityEvent();
            share.onSuccess.AddPersistentListener(() => shareResult.text = "Shared, thank you!");
            share.onError = new UnityEvent();
            share.onError.AddPersistentListener(() => shareResult.text = "Sharing failed");
            UiButton("Share", buttons, share.Share, "Share");
            // Activated before RemoteVersion is assigned, so the value is set after CheckForUpdate
            // has woken up. It is assigned only when --remote-version was given.
            server.SetActive(true);
            if (RemoteVersion.HasValue)
                update.RemoteVersion = RemoteVersion.Value;
        }

        // The tester tool: the Debugger, the screenshot buttons and the report windows it opens in the popup.
        public static Debugger AddTesterTool(Transform root)
        {
            // The tester windows hang under "Debugger", which is switched on only at the end.
            var go = MakeInactive("Debugger", root);
            var debugger = go.AddComponent<Debugger>();
            // Label that the Debugger uses for the last error.
            debugger.lastError = Label("lastError", go.transform);
            // Windows are built in dependency order: the viewer and the add window first, then the
            // detail window that uses both, then a category that uses detail and add, then the
            // categories list that uses a category.
            var viewer = PrefabD("debug/screenshot", p =>
            {
                var v = p.AddComponent<ScreenshotViewer>();
                v.destination = Ui("image", p.transform, typeof(Image)).GetComponent<Image>();
            });
            var add = PrefabD("debug/add", p =>
            {
                var a = p.AddComponent<UIReportAdd>();
                a.nameField = Ui("name", p.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
                a.descritpionField = Ui("description", p.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
                // The send button calls UIReportAdd's "Send" by name through ButtonCall, so a copy
                // shown in the popup sends from its own fields.
                a.btn = CallD(UiButton("send", p.transform, null), a, "Send");
            });
            var detail = PrefabD("debug/detail", p =>
            {
                var d = p.AddComponent<UIReportDetail>();
                d.description = Label("description", p.transform);
                d.author = Label("author", p.transform);
                d.status = Label("status", p.transform);
                // Comment rows have two texts and one button; screenshot rows have one text and
                // one button. Neither has an avatar or an icon.
                d.comments = ListD("comments", p.transform, 2, 1, false, false);
                d.screenshots = ListD("screenshots", p.transform, 1, 1, false, false);
                d.addWindow = add.GetComponent<UIReportAdd>();
                d.screenshotViewer = viewer.GetComponent<ScreenshotViewer>();
                CallD(UiButton("addComment", p.transform, null), d, "ShowAdd");
            });
            var category = PrefabD("debug/category", p =>
            {
                var c = p.AddComponent<UIReportCategory>();
                // Report rows have three texts and two buttons.
                c.buglist = ListD("reports", p.transform, 3, 2, false, false);
                c.reportDetail = detail.GetComponent<UIReportDetail>();
                c.addWindow = add.GetComponent<UIReportAdd>();
                CallD(UiButton("addReport", p.transform, null), c, "ShowAdd");
            });
            var categories = PrefabD("debug/categories", p =>
            {
                var c = p.AddComponent<UIReportCategories>();
                c.categoriesList = ListD("categories", p.transform, 1, 1, false, false);
                c.categoryDetail = category.GetComponent<UIReportCategory>();
            });
            var shots = go.AddComponent<ScreenhotManager>();
            shots.screenshotCount = Label("screenshotCount", go.transform);
            // Opens the categories window in the popup, which is the entry point to the report
            // windows above.
            shots.sendButton = UiButton("reportBug", go.transform, () => PopupWindow.instance.ShowPopup(categories, "Report a bug", true), "Report a bug").GetComponent<Button>();
            shots.resetButton = UiButton("clearScreenshots", go.transform, shots.ClearCache, "Clear screenshots").GetComponent<Button>();
            UiButton("screenshot", go.transform, shots.MakeScreenshot, "Screenshot");
            go.SetActive(true);
            // The Debugger component is returned to the caller.
            return debugger;
        }

        /// <summary>
        /// A prefab saved under Resources at path is used when Resources.Load finds one; otherwise,
        /// path and build go to Engine.CreatePrefab.
        /// </summary>
        static GameObject PrefabD(string path, Action<GameObject> build)
        {
            return Resources.Load<GameObject>(path) ?? Engine.CreatePrefab(path, build);
        }

        /// <summary>
        /// Adds a ButtonCall so that a click sends method to target, and returns the Button, which
        /// is what the window fields take.
        /// </summary>
        static Button CallD(RectTransform button, Component target, string method)
        {
            var call = button.gameObject.AddComponent<ButtonCall>();
            call.target = target;
            call.method = method;
            return button.GetComponent<Button>();
        }

        // A list whose rows hold the given numbers of texts and buttons, a coloured background, and an avatar or an icon.
        static UIListViewer ListD(string name, Transform parent, int texts, int buttons, bool avatar, bool icon)
        {
            // The row template is a child of the list object, not of its content, so it does not
            // sit among the filled rows.
            var list = Ui(name, parent, typeof(UIListViewer)).GetComponent<UIListViewer>();
            list.content = Ui("content", list.transform);
            var row = Ui("row", list.transform, typeof(Image), typeof(UIListItem));
            // Every row template is 600 × 80.
            row.sizeDelta = new Vector2(600f, 80f);
            var item = row.GetComponent<UIListItem>();
            // Texts are named "text0", "text1" and so on. For example, texts = 3 gives text0 to
            // text2.
            item.texts = Enumerable.Range(0, texts).Select(i => Label("text" + i, row)).ToArray();
            item.buttons = Enumerable.Range(0, buttons).Select(i => Ui("button" + i, row, typeof(Image), typeof(Button)).GetComponent<Button>()).ToArray();
            // The row's background Image is the only graphic that the list can colour.
            item.colors = new Graphic[] { row.GetComponent<Image>() };
            // Avatar and icon are optional: false gives an empty array, not null.
            item.images = avatar ? new[] { Ui("avatar", row, typeof(Image)).GetComponent<Image>() } : new Image[0];
            item.svgImages = icon ? new[] { Ui("icon", row, typeof(SVGImage)).GetComponent<SVGImage>() } : new SVGImage[0];
            // Kept inactive so the template itself is never shown; only the list's filled copies
            // are.
            row.gameObject.SetActive(false);
            list.itemTemplate = item;
            return list;
        }

        static void BuildProfile(GameObject p)
        {
            // The profile is built for the local user. Every stat and data label is a direct child
            // of the popup content.
            var w = p.AddComponent<UIStatsWindow>();
            w.onLoadAction = UIStatsWindow.OnLoadAction.LocalUser;
            w.totalScoreKey = "TOTAL_SCORE";
            // Each key gets a label of the same name. Only TOTAL_PLAYTIME is marked as a time.
            w.stats = new[] { "TOTAL_PLAYTIME", "BEST_COMBO", "MAX_LEVEL_REACH", "CHALLENGES" }.Select(key =>
                new UIStatsWindow.Stat { key = key, value = Label(key, p.transform), isTime = key == "TOTAL_PLAYTIME" }).ToArray();
            // Skill is shown with a "%" postfix and "0" as its default, and the wheel uses the
            // same key with max 100.
            w.userData = new[] { new UIStatsWindow.UserData { key = "skill", value = Label("skill", p.transform), postfix = "%", defaultValue = "0" } };
            w.wheelData = new[] { new UIStatsWindow.WheelData { key = "skill", value = Label("skillWheel", p.transform), postfix = "%", mask = Ui("skillMask", p.transform, typeof(Image)).GetComponent<Image>(), max = 100 } };
            w.achievementsCountText = Label("achievements", p.transform);
            w.achievementsMask = Ui("achievementsMask", p.transform, typeof(Image)).GetComponent<Image>();
            w.progressCounter = Label("progress", p.transform);
            w.currentLevel = Label("level", p.transform);
            w.nextLevel = Label("nextLevel", p.transform);
            w.progressLoader = Ui("progressBar", p.transform);
            w.profileImage = Ui("picture", p.transform, typeof(Image)).GetComponent<Image>();
            // These two buttons call ShowFriends and ShowLeaderboards through ButtonCall. They are
            // listed for the local user, and showInUser is left empty.
            w.showInLocalUser = new[] { CallD(UiButton("friends", p.transform, null), w, "ShowFriends").gameObject, CallD(UiButton("leaderboards", p.transform, null), w, "ShowLeaderboards").gameObject };
            w.showInUser = new GameObject[0];
        }

        // The global board (top list, then the players around the local one) or the friends list.
        static void BuildBoard(GameObject p, bool friends, UIStatsWindow profile)
        {
            // The friends flag picks the viewer type and also sets global to its opposite, so one
            // builder serves both popups.
            var board = friends ? p.AddComponent<FriendlistViewer>() : p.AddComponent<LeaderboardViewer>();
            board.leaderboardKey = "TOTAL_SCORE";
            board.global = !friends;
            // Scores are shown as levels with the prefix "level ", read from the TOTAL_SCORE
            // board.
            board.showAsLevel = true;
            board.scorePrefix = "level ";
            board.enableUserDetail = true;
            // Tapping a user opens the profile window built earlier.
            board.userDetailPrefab = profile;
            // The first three positions get their own colours, and the fourth entry is white.
            board.colorByPosition = new[] { new Color(1f, 0.84f, 0f), new Color(0.75f, 0.75f, 0.75f), new Color(0.8f, 0.5f, 0.2f), Color.white };
            // Rows have three texts, one button and an avatar. The board's content is the list's
            // own content.
            board.viewer = ListD("list", p.transform, 3, 1, true, false);
            board.content = board.viewer.content;
            board.spinner = Label("loading", p.transform).rectTransform;
            board.error = Label("error", p.transform, "No connection to the server").rectTransform;
            board.noResultsSlide = Label("empty", p.transform, "Nobody here yet").rectTransform;
            // An inactive divider template, 20 units high, handed to the board as a list item.
            var divider = Ui("divider", p.transform, typeof(UIListItem));
            divider.sizeDelta = new Vector2(600f, 20f);
            divider.gameObject.SetActive(false);
            board.divider = divider.GetComponent<UIListItem>();
        }

        static void BuildAchievements(GameObject p)
        {
            var viewer = p.AddComponent<AchievementsViewer>();
            // Rows have two texts, no buttons and an SVG icon.
            viewer.viewer = ListD("list", p.transform, 2, 0, false, true);
            // Achieved entries use the first colour and the "Achieved" text, and the others are
            // gray.
            viewer.achievedColor = new Color(1f, 0.84f, 0f);
            viewer.basicColor = Color.gray;
            viewer.achievedText = "Achieved";
        }

        static void BuildPromoCode(GameObject p)
        {
            var window = p.AddComponent<PromoCodeWindow>();
            window.input = Ui("code", p.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            // Each code typed goes to the server as an event.
            var sender = p.AddComponent<GameserverEventSender>();
            sender.eventName = "promo_code_entered";
            sender.eventBodyKey = "code";
            // onEndEdit passes the field's text, so the event is sent whenever editing ends,
            // separately from the Redeem button.
            window.input.onEndEdit.AddPersistentListener(sender.SentCustomEvent);
            window.loader = Label("sending", p.transform).gameObject;
            // The sending label starts hidden.
            window.loader.SetActive(false);
            // Redeem calls PromoCodeWindow's "Send" by name through ButtonCall.
            window.button = CallD(UiButton("send", p.transform, null, "Redeem"), window, "Send");
        }

        static void BuildRate(GameObject p)
        {
            var window = p.AddComponent<RateWindow>();
            // Five buttons. For example, stars = 3 gives the object "3stars" labelled "***", with
            // RateStars.stars = 3.
            for (int stars = 1; stars <= 5; stars++)
            {
                int count = stars;
                var button = UiButton(stars + "stars", p.transform, null, new string('*', stars));
                button.gameObject.AddComponent<RateStars>().stars = count;
                // window is set after AddComponent has run Awake. The listener reads window only
                // at click time, so this order works.
                button.GetComponent<RateStars>().window = window;
            }
        }

        // A star button of the rating window: its persistent call passes its number of stars.
        public class RateStars : MonoBehaviour
        {
            /// <summary>
            /// Read at click time, when the Awake listener calls Rate.
            /// </summary>
            public RateWindow window;
            public int stars;

            void Awake()
            {
                GetComponent<Button>().onClick.AddListener(() => window.Rate(stars));
            }
        }
    }
}

/*
 * Unity components that tie scene UI and game events to the gameserver's local user, achievements,
 * leaderboards, friends, sign-in events and promo codes. The achievement components work out a
 * progress value and pass it to LocalUser.UpdateAchievement. AchievementsViewer reads that same
 * achievement map back, treating a value of about 1 as achieved. LeaderboardViewer requests scores
 * through API and fills a UIListViewer, and FriendlistViewer reuses its fields and BuildAction for
 * the friend list. PeriodicActionWithContidion gates an action behind a PlayerPrefs timestamp and
 * an abstract Condition, which CheckIfUserSignedIn and CheckUserRate supply. The sign-in listeners
 * attach to GameserverManager.OnSignedIn/OnSignedOut and detach in OnDestroy.
 */
using PlayFab;
using System.Collections.Generic;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using Beldera.Gameserver.Model;
using UnityEngine.UI;
using Beldera.Persist;
using Beldera.Wearable2;
using Beldera.UI;
using System.Linq;
using TMPro;
using UnityEngine.Events;
using Confirmator;
using Beldera.Tetrun;
using Beldera;
using Popup;
using Beldera.Money;
using Random = UnityEngine.Random;

namespace Beldera.Gameserver
{
    /// <summary>
    /// Forwards inspector-configured achievement updates to the local user, where a value of 1 is
    /// what AchievementsViewer and ClothAchievementChecker treat as complete.
    /// </summary>
    public class AchievementInvoker : MonoBehaviour
    {
        public string key;
        public int steps;

        public void Unlock()
        {
            GameserverManager.LocalUser.UpdateAchievement(key, 1f);
        }

        /// <summary>
        /// The parameter shadows the key field, so this overload unlocks whatever key is passed and
        /// ignores the configured one.
        /// </summary>
        public void Unlock(string key)
        {
            GameserverManager.LocalUser.UpdateAchievement(key, 1f);
        }

        public void SetProgress(float progress)
        {
            GameserverManager.LocalUser.UpdateAchievement(key, progress);
        }

        /// <summary>
        /// The float cast avoids integer division. With steps 5, count 3 gives 0.6 rather than 0,
        /// and count 7 gives 1.4, which is clamped to 1.
        /// </summary>
        public void SetCount(int count)
        {
            GameserverManager.LocalUser.UpdateAchievement(key, Mathf.Clamp01((float)count / steps));
        }
    }
}

/// <summary>
/// Compares one numeric user-data value against a list of thresholds and unlocks or sets progress
/// on the matching achievements.
/// </summary>
public class AchievementsByUserData : MonoBehaviour
{
    public AchievementSetup[] achievements;
    public bool checkOnStart;
    public string userDataKey;

    public void Start()
    {
        if (checkOnStart)
        {
            Check();
        }
    }

    public void Check()
    {
        float val;
        // The invariant culture makes a stored "2.5" parse the same on any device locale. If
        // parsing fails, only an error is logged and no achievement is touched.
        if (float.TryParse(Beldera.Gameserver.GameserverManager.LocalUser.GetUserData(userDataKey), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val))
        {
            foreach (var item in achievements)
            {
                // A threshold entry completes when value <= val plus a small tolerance against
                // float rounding. asProgress entries always update with val / value, unclamped.
                // With value 10 and val 4, a threshold entry is skipped and a progress entry gets
                // 0.4. With val 15, a progress entry gets 1.5.
                if (item.value <= (val + 0.00001f) || item.asProgress)
                {
                    Beldera.Gameserver.GameserverManager.LocalUser.UpdateAchievement(item.key, item.asProgress ? val / item.value : 1);
                }
            }
        }
        else
        {
            Debug.LogErrorFormat("Key {0} cannt be parsed to float for achievement check.", userDataKey);
        }
    }

    /// <summary>
    /// Inspector row: the achievement key, its integer target, and whether to report partial
    /// progress instead of only completion.
    /// </summary>
    [System.Serializable]
    public class AchievementSetup
    {
        public string key;
        public int value;
        public bool asProgress;
    }
}

namespace Beldera.Gameserver
{
    using Beldera.UI;

    /// <summary>
    /// Lists every achievement from GameserverSettings, achieved ones first and the rest after,
    /// each group in settings order. It re-renders on each enable.
    /// </summary>
    public class AchievementsViewer : MonoBehaviour
    {
        public UIListViewer viewer;
        public Color achievedColor;
        public Color basicColor;
        public string achievedText;
        public SVGImporter.SVGAsset defaultAchievementIcon;

        public void OnEnable()
        {
            Render();
        }

        public void Render()
        {
            var achievements = SingletonScriptable<GameserverSettings>.Instance.achievements;
            viewer.Empty();
            var userAchievements = Beldera.Gameserver.GameserverManager.LocalUser.achievements;
            // Holds the settings indices already added in the first pass, so the second pass does
            // not list them twice.
            var alreadyAchieved = new HashSet<int>();
            for (int i = 0; i < achievements.Length; i++)
            {
                var achievement = achievements[i];
                // The key is checked first so a user without an entry counts as not achieved.
                // Mathf.Approximately tolerates float error around 1.
                if (userAchievements.ContainsKey(achievement.key) && Mathf.Approximately(1, userAchievements[achievement.key]))
                {
                    AddAchievement(achievement, true);
                    alreadyAchieved.Add(i);
                }
            }

            for (int i = 0; i < achievements.Length; i++)
            {
                if (!alreadyAchieved.Contains(i))
                {
                    AddAchievement(achievements[i], false);
                }
            }
            // Resizing runs once, after both passes have added their items.
            viewer.AutoResize();
        }

        public void AddAchievement(Achievement a, bool achieved)
        {
            // An achieved entry replaces its description with achievedText and uses achievedColor.
            // A missing icon falls back to defaultAchievementIcon.
            viewer.Add(a.name, achieved ? achievedText : a.desc, a.icon == null ? defaultAchievementIcon : a.icon, achieved ? achievedColor : basicColor);
        }
    }

}

public class CheckIfUserSignedIn : PeriodicActionWithContidion
{
    public UnityEvent actionIfOffline;

    public override bool Condition()
    {
        // True when the user is not authenticated, or is authenticated with no platformData
        // entries while the connection reports Connected. Either case lets the periodic action
        // fire.
        return !Beldera.Gameserver.GameserverManager.IsAuthenticated || (Beldera.Gameserver.GameserverManager.LocalUser.platformData.Count == 0 && Singleton<Beldera.Gameserver.Connection, UnityEngine.DontDestroyOnLoad>.Instance.status == Beldera.Gameserver.Status.Connected);
    }

    public void HideIfOffline()
    {
        // Runs separately from the periodic check and fires whenever the connection status is
        // anything other than Connected.
        if (Singleton<Beldera.Gameserver.Connection, UnityEngine.DontDestroyOnLoad>.Instance.status != Beldera.Gameserver.Status.Connected)
        {
            actionIfOffline.Invoke();
        }
    }
}

public class CheckUserRate : PeriodicActionWithContidion
{
    public float minutesAfterStartup = 10;

    public override bool Condition()
    {
        // All three parts must hold: the persisted gameCount is above 60, userRate is still 0
        // (missing reads as 0), and real time since startup exceeds minutesAfterStartup * 60
        // seconds. That is 600 s with the default of 10.
        bool val = Singleton<PersistData, UnityEngine.DontDestroyOnLoad>.Instance.Get<int>("gameCount", 0) > 60 && Singleton<PersistData, UnityEngine.DontDestroyOnLoad>.Instance.Get<int>("userRate", 0) == 0 && Time.realtimeSinceStartup > minutesAfterStartup * 60f;
        Debug.Log("Condition for user rate:" + val);
        return val;
    }
}

/// <summary>
/// Unlocks outfit achievements from the ids currently worn, and periodically shows a reminder while
/// any of them is still open.
/// </summary>
public class ClothAchievementChecker : MonoBehaviour
{
    public WearableComponent wearableComponentToCheck;
    public Beldera.Gameserver.ClothAchievementSetup setup;
    public int minDisplayPeriodInSeconds;
    public int firstDisplayPeriodInSeconds = 1800;
    public int minMoneyToDisplayMessage = 1000;
    public OnlyOneActive messageToShow;

    /// <summary>
    /// For each achievement that is not yet complete, every category must share at least one id
    /// with the worn set. An entry with no categories leaves achieved true and is unlocked.
    /// </summary>
    public void Check()
    {
        for (int i = 0; i < setup.achievementsToCheck.Length; i++)
        {
            var ach = setup.achievementsToCheck[i];
            if (Beldera.Gameserver.GameserverManager.LocalUser.achievements.ContainsKey(ach.key) && Mathf.Approximately(1, Beldera.Gameserver.GameserverManager.LocalUser.achievements[ach.key]))
            {
                // Achievements already at 1 are skipped, so they are not sent again.
                continue;
            }
            bool achieved = true;
            for (int j = 0; j < ach.categoryContains.Length; j++)
            {
                var category = ach.categoryContains[j];
                // With worn ids {3,7} and categories [{1,2},{7,9}], the first category shares
                // nothing, so the loop stops and the achievement stays locked.
                if (!wearableComponentToCheck.wearedIds.Intersect(category.oneOf).Any())
                {
                    achieved = false;
                    break;
                }
            }
            if (achieved)
            {
                Beldera.Gameserver.GameserverManager.LocalUser.UpdateAchievement(ach.key, 1f);
            }
        }
    }

    public void CheckClothAlert()
    {
        // The time is stored as whole seconds since the Unix epoch in an int PlayerPrefs entry.
        var last = PlayerPrefs.GetInt("lastClothMessageTime", 0);
        var epoch = new System.DateTime(1970, 01, 01, 0, 0, 0, System.DateTimeKind.Utc);
        int now = (int)(System.DateTime.UtcNow - epoch).TotalSeconds;

        // On the first run the stored time is set to now - min + first, so the next allowed
        // display is now + first. With min 3600, first 1800 and now 1000000, it stores 998200, and
        // 998200 + 3600 = 1001800.
        if (last == 0)
        {
            last = now;
            PlayerPrefs.SetInt("lastClothMessageTime", now - minDisplayPeriodInSeconds + firstDisplayPeriodInSeconds);
        }

        // While the period has not passed, nothing else is checked. This includes the first run
        // when minDisplayPeriodInSeconds is positive, because last was set to now.
        if (last + minDisplayPeriodInSeconds > now)
        {
            return;
        }

        if (Beldera.Money.MoneyManager.GetMoneyAmount() < minMoneyToDisplayMessage)
        {
            return;
        }

        // Skips the reminder when its OnlyOneActive group already reports an active object.
        if (OnlyOneActive.IsActive(messageToShow.groupName))
        {
            return;
        }

        // One open achievement is enough to show the message. The timestamp is only refreshed when
        // it is actually shown, so failed checks do not delay the next attempt.
        for (int i = 0; i < setup.achievementsToCheck.Length; i++)
        {
            if (!Beldera.Gameserver.GameserverManager.LocalUser.IsAchieved(setup.achievementsToCheck[i].key))
            {
                messageToShow.gameObject.SetActive(true);

                PlayerPrefs.SetInt("lastClothMessageTime", now);

                return;    
            }
        }
    }

    /// <summary>
    /// Inspector entry: an achievement key plus the categories that each need one worn id from
    /// their oneOf list.
    /// </summary>
    [System.Serializable]
    public class ClothAch
    {
        public string key;
        public Category[] categoryContains;

        public override string ToString()
        {
            // ToString builds an inspector label of the key followed by each named category and
            // its ids. Unnamed categories are left out, and a null key yields the prompt text.
            if (key == null)
            {
                return "select achievement key!";
            }
            var name = key;
            if (categoryContains != null)
            {
                foreach (var item in categoryContains)
                {
                    if (item.name != null)
                    {
                        name += " " + item.name + "(" + ArrayUtils.Join(",", item.oneOf) + ")";
                    }
                }
            }

            return name;
        }

        [System.Serializable]
        public class Category
        {
            public string name;
            public int[] oneOf;
        }
    }
}

namespace Beldera.Gameserver
{
    /// <summary>
    /// Shares a link through the Facebook SDK and reports the outcome through onSuccess or onError.
    /// </summary>
    public class FacebookShare : MonoBehaviour
    {
        public string shareLink;
        public string shareTitle;
        public string shareDescription;
        public string shareImage;

        public UnityEvent onSuccess;
        public UnityEvent onError;

        public void Share()
        {
            // System.Uri throws on an empty or malformed string, so bad inspector values fail
            // here, before any share request is made.
            global::Facebook.Unity.FB.ShareLink(
                new System.Uri(shareLink),
                shareTitle,
                shareDescription,
                new System.Uri(shareImage),
                result =>
                {
                    // Success is decided only by an empty Error string. A share the user cancels
                    // with no error still calls onSuccess.
                    if (string.IsNullOrEmpty(result.Error))
                    {
                        onSuccess.Invoke();
                    }
                    else
                    {
                        onError.Invoke();
                    }
                }
            );

        }
    }
}



namespace Beldera.Gameserver
{
    /// <summary>
    /// Shows the friend list using LeaderboardViewer's UI fields, ranking friends by list order
    /// rather than by a leaderboard position.
    /// </summary>
    public class FriendlistViewer : LeaderboardViewer
    {
        /// <summary>
        /// This hides the base global flag from the inspector. SetGlobal still writes the base
        /// field, but this Reload never reads it.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector]
        public new bool global;

        public override void Reload()
        {
            if (hideContentWhenReload)
                content.gameObject.SetActive(false);

            if (error != null)
                error.gameObject.SetActive(false);

            if (spinner != null)
                spinner.gameObject.SetActive(true);

            if (noResultsSlide != null)
                noResultsSlide.gameObject.SetActive(false);

            // The failure handler mirrors the base viewer: show the error, stop the spinner, and
            // optionally hide content.
            API.GetFriends(
                (PlayFab.ClientModels.GetFriendsListResult list) =>
                {
                    Render(list.Friends);
                },
                (PlayFabError failure) =>
                {
                    if (error != null)
                        error.gameObject.SetActive(true);

                    if (spinner != null)
                        spinner.gameObject.SetActive(false);

                    if (hideContentWhenFail)
                        content.gameObject.SetActive(false);
                }
            );
        }

        protected void Render(List<FriendInfo> list)
        {
            viewer.Empty();
            int i = 1;

            // An empty or null list shows the no-results slide, but execution continues so the
            // spinner is stopped and content is shown.
            if (list == null || list.Count == 0)
            {
                if (noResultsSlide != null)
                    noResultsSlide.gameObject.SetActive(true);
            }

            // A null list is swapped for an empty one, so foreach does not throw.
            foreach (var item in list ?? new List<FriendInfo>())
            {
                int value = 0;

                // The score is the friend's statistic whose name equals the leaderboard id as
                // text. It stays 0 when Statistics is null or has no match.
                if (item.Profile.Statistics != null)
                    foreach (var statistic in item.Profile.Statistics)
                    {
                        if (statistic.Name.Equals(SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardId(leaderboardKey).ToString()))
                        {
                            value = statistic.Value;
                            break;
                        }
                    }

                string score = showAsLevel ? scorePrefix + Info.CalculateLevel(value) + scorePostfix : scorePrefix + value + scorePostfix;
                System.Action buttonAction = default;

                if (enableUserDetail)
                {
                    BuildAction(item.FriendPlayFabId, out buttonAction);
                }

                // colorByPosition is indexed from 0 while i starts at 1, clamped to the last
                // color. With 3 colors, the fifth friend uses index 2. An empty array gives black.
                var color = colorByPosition.Length == 0 ? Color.black : colorByPosition[Mathf.Min(i - 1, colorByPosition.Length - 1)];
                // The rank label takes the current i before incrementing it, so labels run 1, 2, 3
                // in list order.
                var uiListItem = viewer.Add(User.ValidateUsername(item.Profile.DisplayName, item.Profile.PlayerId), score, buttonAction, "" + i++, color);
                if (uiListItem.images.Length > 0)
                    item.Profile.LoadProfileImage(uiListItem.images[0]);
            }

            viewer.AutoResize();
            content.gameObject.SetActive(true);

            if (spinner != null)
                spinner.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sends one custom event whose body has a single entry, eventBodyKey mapped to the given
    /// value.
    /// </summary>
    public class GameserverEventSender : MonoBehaviour
    {
        public string eventName;
        public string eventBodyKey;

        public void SentCustomEvent(string value)
        {
            API.CustomEvent(eventName, new Dictionary<string, object> { { eventBodyKey, value } });
        }
    }

    /// <summary>
    /// Runs the actions UnityEvent when the chosen platform signs in or out. Awake subscribes to
    /// only the event family matching eventToWatch, and OnDestroy removes the same handler.
    /// </summary>
    public class GameserverEventTrigger : MonoBehaviour
    {
        public Actions eventToWatch;
        public enum Actions
        {
            OnSignedInFacebook, OnSignedOutFacebook, OnSignedInGoogleCenter, OnSignedOutGoogleCenter
        }

        public UnityEvent actions = new UnityEvent();

        void Awake()
        {
            if (eventToWatch == Actions.OnSignedInFacebook || eventToWatch == Actions.OnSignedInGoogleCenter)
            {
                GameserverManager.OnSignedIn += OnSignedIn;
            }
            else if (eventToWatch == Actions.OnSignedOutFacebook || eventToWatch == Actions.OnSignedOutGoogleCenter)
            {
                GameserverManager.OnSignedOut += OnSignedOut;
            }
        }

        void OnDestroy()
        {
            if (eventToWatch == Actions.OnSignedInFacebook || eventToWatch == Actions.OnSignedInGoogleCenter)
            {
                GameserverManager.OnSignedIn -= OnSignedIn;
            }
            else if (eventToWatch == Actions.OnSignedOutFacebook || eventToWatch == Actions.OnSignedOutGoogleCenter)
            {
                GameserverManager.OnSignedOut -= OnSignedOut;
            }
        }

        /// <summary>
        /// Platform.GameService corresponds to the GoogleCenter options. Any other platform is
        /// ignored.
        /// </summary>
        public void OnSignedIn(Platform platform)
        {
            if (platform == Platform.Facebook && eventToWatch == Actions.OnSignedInFacebook)
            {
                actions.Invoke();
            }
            else if (platform == Platform.GameService && eventToWatch == Actions.OnSignedInGoogleCenter)
            {
                actions.Invoke();
            }
        }

        public void OnSignedOut(Platform platform)
        {
            if (platform == Platform.Facebook && eventToWatch == Actions.OnSignedOutFacebook)
            {
                actions.Invoke();
            }
            else if (platform == Platform.GameService && eventToWatch == Actions.OnSignedOutGoogleCenter)
            {
                actions.Invoke();
            }
        }
    }

}

namespace Beldera.Gameserver
{
    /// <summary>
    /// Fetches a leaderboard through API and renders it into the list viewer, with an optional
    /// divider and an around-player section in global mode.
    /// </summary>
    public class LeaderboardViewer : MonoBehaviour
    {
        public string leaderboardKey = string.Empty;

        public bool global;
        public UIListViewer viewer;

        public UIListItem divider;

        public RectTransform spinner;
        public RectTransform content;
        public RectTransform error;
        public RectTransform noResultsSlide;

        public bool hideContentWhenReload;
        public bool hideContentWhenFail;

        public string scorePrefix = string.Empty;
        public string scorePostfix = string.Empty;

        public bool showAsLevel;
        public bool enableUserDetail;
        public UIStatsWindow userDetailPrefab;

        public Color[] colorByPosition;

        public bool ignoreZeroValues = true;
        public int topLimit = 10;

        /// <summary>
        /// The next expected zero-based position after the last render. RenderAdditional continues
        /// numbering from it.
        /// </summary>
        int counter = 1;
        /// <summary>
        /// Set while a user detail request is running, so repeated clicks do not start more
        /// requests.
        /// </summary>
        protected bool loadingUser;

        void OnEnable()
        {
            Reload();
        }

        public void SetGlobal(bool global)
        {
            this.global = global;
            Reload();
        }

        public void SetKey(string key)
        {
            this.leaderboardKey = key;
            Reload();
        }

        /// <summary>
        /// Resets the loading UI, then in global mode fetches topLimit entries and afterwards the
        /// entries around the player. Otherwise it fetches 40 entries and renders them alone.
        /// </summary>
        public virtual void Reload()
        {
            if (hideContentWhenReload)
                content.gameObject.SetActive(false);

            if (error != null)
                error.gameObject.SetActive(false);

            if (spinner != null)
                spinner.gameObject.SetActive(true);

            if (noResultsSlide != null)
                noResultsSlide.gameObject.SetActive(false);

            // Each reload starts counting at position 0, whatever the field was initialised to.
            counter = 0;
            if (global)
            {
                API.GetLeaderboard(this.leaderboardKey, global, RenderGlobalAndGetAround,
                (PlayFabError failure) =>
                {
                    if (error != null)
                        error.gameObject.SetActive(true);

                    if (spinner != null)
                        spinner.gameObject.SetActive(false);

                    if (hideContentWhenFail)
                        content.gameObject.SetActive(false);
                },
                topLimit);
            }
            else
            {
                API.GetLeaderboard(this.leaderboardKey, global, Render,
                (PlayFabError failure) =>
                {
                    if (error != null)
                        error.gameObject.SetActive(true);

                    if (spinner != null)
                        spinner.gameObject.SetActive(false);

                    if (hideContentWhenFail)
                        content.gameObject.SetActive(false);
                },
                40);
            }
        }

        /// <summary>
        /// Builds a click handler that loads the given user and opens userDetailPrefab in a popup.
        /// The prefab's onLoadAction is No while the popup is shown and is set back to LocalUser
        /// after the window loads the chosen user.
        /// </summary>
        protected void BuildAction(string userId, out System.Action result)
        {
            result = () =>
            {
                if (!loadingUser)
                {
                    loadingUser = true;
                    API.GetUserInfo(userId, (User loadedUser) =>
                    {
                        loadingUser = false;
                        userDetailPrefab.onLoadAction = UIStatsWindow.OnLoadAction.No;
                        PopupWindow.instance.ShowPopup(userDetailPrefab.gameObject, loadedUser.name, true,
                            (GameObject obj) =>
                            {
                                var window = obj.GetComponent<UIStatsWindow>();
                                window.onLoadAction = UIStatsWindow.OnLoadAction.No;
                                window.LoadUser(loadedUser);
                                userDetailPrefab.onLoadAction = UIStatsWindow.OnLoadAction.LocalUser;
                            }, true, false);
                    }
                    , (err) =>
                    {
                        // Clearing the flag on error lets a later click try again.
                        loadingUser = false;
                    }
                    );
                }
            };
        }

        protected void Render(PlayFab.ClientModels.GetLeaderboardResult list)
        {
            Render(list, true, 0, null);
        }

        /// <summary>
        /// Renders the top list first, so counter holds the next position before the 9
        /// around-player entries are appended after it.
        /// </summary>
        protected void RenderGlobalAndGetAround(PlayFab.ClientModels.GetLeaderboardResult list)
        {
            Render(list, true, 0, null);
            API.GetLeaderboardAroundPlayer(this.leaderboardKey, global, RenderAdditional,
                (PlayFabError failure) =>
                {
                    if (error != null)
                        error.gameObject.SetActive(true);

                    if (spinner != null)
                        spinner.gameObject.SetActive(false);

                    if (hideContentWhenFail)
                        content.gameObject.SetActive(false);
                },
                9
                );
        }

        protected void RenderAdditional(PlayFab.ClientModels.GetLeaderboardResult list)
        {
            Render(list, false, counter, divider);
        }

        /// <summary>
        /// Positions arrive zero-based, and i is the next one expected. A jump ahead inserts the
        /// divider and moves i. An entry below i is skipped as already shown. After a top 10
        /// (counter 10), around-player 20..28 gives a divider then ranks 21..29, while 5..13 skips
        /// 5..9 and adds 10..13 without a divider.
        /// </summary>
        protected void Render(PlayFab.ClientModels.GetLeaderboardResult list, bool empty, int start, UIListItem divider)
        {
            if (empty)
                viewer.Empty();

            int i = start;

            if (list.Leaderboard.Count == 0 && noResultsSlide != null)
            {
                noResultsSlide.gameObject.SetActive(true);
            }

            foreach (var item in list.Leaderboard)
            {
                Debug.Log("i is " + i);
                if (i < item.Position)
                {
                    i = item.Position;
                    if (divider != null)
                    {
                        viewer.AddWithSpecialItem(divider);
                    }
                }

                if (i == item.Position)
                {

                    string score = showAsLevel ? scorePrefix + Info.CalculateLevel(item.StatValue) + scorePostfix : scorePrefix + item.StatValue + scorePostfix;
                    System.Action buttonAction = default;
                    if (enableUserDetail)
                    {
                        BuildAction(item.PlayFabId, out buttonAction);
                    }
                    // Unlike the friend list, the color is picked by zero-based position, clamped
                    // to the last color.
                    var color = colorByPosition.Length == 0 ? Color.black : colorByPosition[Mathf.Min(i, colorByPosition.Length - 1)];
                    var entryString = User.ValidateUsername(item.DisplayName, item.Profile.PlayerId);
                    // The local player's row is wrapped in <b> tags so it stands out.
                    if (item.PlayFabId == Beldera.Gameserver.GameserverManager.LocalUser.id)
                    {
                        entryString = "<b>" + entryString + "</b>";
                    }
                    var uiListItem = viewer.Add(entryString, score, buttonAction, "" + (item.Position + 1), color);
                    if (uiListItem.images.Length > 0)
                        item.Profile.LoadProfileImage(uiListItem.images[0]);
                    i++;
                }
            }

            // Stored so the around-player render can continue from the last shown position.
            counter = i;

            viewer.AutoResize();
            content.gameObject.SetActive(true);

            if (spinner != null)
                spinner.gameObject.SetActive(false);
        }

        /// <summary>
        /// Last visibility applied. Starting false means the first frame without popup animation
        /// activates the viewer.
        /// </summary>
        private bool lastCheck;
        public void Update()
        {
            // The viewer is hidden while a popup animates and SetActive is only called when that
            // state changes, not every frame.
            var shoudShow = !Popup.PopupWindow.isAnimating;
            if (shoudShow != lastCheck)
                viewer.gameObject.SetActive(shoudShow);
            lastCheck = shoudShow;
        }
    }

}

/// <summary>
/// Marks complete each configured achievement whose required level is at or below the player's
/// current level.
/// </summary>
public class LevelAchievements : MonoBehaviour
{
    public LevelAchievementSetup[] achievements;
    public bool checkOnStart;


    public void Start()
    {
        if (checkOnStart)
        {
            Check();
        }
    }

    public void Check()
    {
        var tetrisLevel = Info.GetLevel();
        foreach (var item in achievements)
        {
            if (item.level <= tetrisLevel)
            {
                Beldera.Gameserver.GameserverManager.LocalUser.UpdateAchievement(item.key, 1f);
                Debug.LogFormat("setting achievement {0} to 1", item.key);
            }
        }
    }

    [System.Serializable]
    public class LevelAchievementSetup
    {
        public string key;
        public int level;
    }
}

/// <summary>
/// Runs an action at most once per minDisplayPeriodInSeconds when Condition holds, storing the last
/// run in PlayerPrefs under "periodic_" plus prefsKey.
/// </summary>
public abstract class PeriodicActionWithContidion : MonoBehaviour
{
    public string prefsKey;
    public int firstDisplayPeriodInSeconds = 1800;
    public int minDisplayPeriodInSeconds;
    public float checkDelayAfterLoad = 1;

    public abstract bool Condition();

    public UnityEvent action;

    public void Awake()
    {
        // Invoke looks Check up by name after checkDelayAfterLoad seconds, so renaming Check
        // silently stops the periodic check.
        Invoke("Check", checkDelayAfterLoad);
    }

    public void Check()
    {
        var last = PlayerPrefs.GetInt("periodic_" + prefsKey, 0);
        var epoch = new System.DateTime(1970, 01, 01, 0, 0, 0, System.DateTimeKind.Utc);
        int now = (int)(System.DateTime.UtcNow - epoch).TotalSeconds;

        // On first run the stored value becomes now - min + first, so the first run becomes
        // possible firstDisplayPeriodInSeconds from now.
        if (last == 0)
        {
            last = now;
            PlayerPrefs.SetInt("periodic_" + prefsKey, now - minDisplayPeriodInSeconds + firstDisplayPeriodInSeconds);
        }

        if (last + minDisplayPeriodInSeconds > now)
        {
            return;
        }

        if (Condition())
        {
            // The timestamp is written before the action, so an action that throws still counts as
            // run. The exception is logged and not rethrown.
            PlayerPrefs.SetInt("periodic_" + prefsKey, now);

            try
            {
                action.Invoke();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

namespace Beldera.Gameserver
{
    /// <summary>
    /// Shows or hides its own GameObject depending on whether the chosen platform can currently be
    /// authorised. showIfSigned inverts the result.
    /// </summary>
    public class PlatformStatusEnabler : MonoBehaviour
    {
        public Platform platform;
        public bool showIfSigned = true;

        private bool inited;

        void Awake()
        {
            init();
        }

        /// <summary>
        /// The inited flag keeps the handlers from being added twice when Awake, OnEnable and
        /// parent changes all call init.
        /// </summary>
        private void init()
        {
            if (inited)
                return;

            GameserverManager.OnSignedIn += OnStatusChanged;
            GameserverManager.OnSignedOut += OnStatusChanged;
            inited = true;
        }

        void OnDestroy()
        {
            // The handlers stay attached while the object is inactive, so a sign-in change can
            // reactivate an object this component hid itself.
            GameserverManager.OnSignedIn -= OnStatusChanged;
            GameserverManager.OnSignedOut -= OnStatusChanged;
        }

        void OnTransformParentChanged()
        {
            init();
            CheckStatus();
        }

        void OnEnable()
        {
            init();
            CheckStatus();
        }

        public void CheckStatus()
        {
            // A platform missing from GameserverManager.platform counts as not able to be signed
            // in.
            bool canBeSigned = GameserverManager.platform.ContainsKey(platform) && GameserverManager.platform[platform].CanBeAuthorised();
            if (canBeSigned)
            {
                gameObject.SetActive(showIfSigned);
            }
            else
            {
                gameObject.SetActive(!showIfSigned);
            }
        }

        public void OnStatusChanged(Platform pl)
        {
            CheckStatus();
        }

    }
    public class PromoCodeWindow : MonoBehaviour
    {
        public TMP_InputField input;
        public GameObject loader;
        public UnityEngine.UI.Button button;

        /// <summary>
        /// The loader is shown and the button and input are locked until a reply arrives. Empty
        /// text unlocks them at once without any request.
        /// </summary>
        public void Send()
        {
            loader.SetActive(true);
            button.interactable = false;
            input.interactable = false;

            if (!string.IsNullOrEmpty(input.text))
            {
                API.PromoCode(input.text, (responce) =>
                 {
                     End();
                     ConfirmationManager.instance.Info("Success", responce, "Close");
                     // Persisted data is reloaded only after a successful promo code.
                     Singleton<PersistData, UnityEngine.DontDestroyOnLoad>.Instance.Load();
                 }, (error) =>
                 {
                     End();
                     ConfirmationManager.instance.Info("Error", error, "Close");
                 });
            }
            else
            {
                End();
            }
        }

        private void End()
        {
            loader.SetActive(false);
            button.interactable = true;
            input.interactable = true;
        }
    }
}

/*
 * Wraps the PlayFab client calls the game makes: events, global and friend leaderboards, friends,
 * user profiles, promo codes, user data and statistics. Leaderboard keys are turned into statistic
 * names through GameserverSettings. Every request that returns players asks for the same profile
 * fields. Failures pass through Failed, which logs a warning with a label for the call and then
 * forwards the error to the caller's callback when there is one.
 */
using System;
using System.Collections.Generic;
using Beldera.Gameserver.Model;
using PlayFab;
using PlayFab.ClientModels;

namespace Beldera.Gameserver
{
    // The game's calls to the server (PlayFab). Leaderboard keys travel as the statistic numbers of
    // GameserverSettings; profiles come with what the lists and the stats window show.
    public static class API
    {
        /// <summary>
        /// One shared constraint object, so every leaderboard, friend and profile answer carries
        /// name, avatar, linked accounts and statistics.
        /// </summary>
        static readonly PlayerProfileViewConstraints profile = new PlayerProfileViewConstraints { ShowDisplayName = true, ShowAvatarUrl = true, ShowLinkedAccounts = true, ShowStatistics = true };

        /// <summary>
        /// The statistic name is the setting's number as text, so key "distance" mapped to 7 is
        /// sent as "7".
        /// </summary>
        static string StatisticName(string key)
        {
            return SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardId(key).ToString();
        }

        /// <summary>
        /// Builds the error callback: it always logs with the call label, and then calls onError
        /// only if it is not null.
        /// </summary>
        static Action<PlayFabError> Failed(string call, Action<PlayFabError> onError)
        {
            return error =>
            {
                PridaVia.CLogger.LogWarningFormat("#gameserver# {0} failed: {1}", call, error.GenerateErrorReport());
                if (onError != null)
                    onError(error);
            };
        }

        public static void CustomEvent(string eventName, Dictionary<string, object> body)
        {
            // Fire and forget: there is no success callback, and a failure is only logged.
            PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest { EventName = eventName, Body = body }, null, Failed("event " + eventName, null));
        }

        // global false: the player and the friends only.
        public static void GetLeaderboard(string key, bool global, Action<GetLeaderboardResult> onSuccess, Action<PlayFabError> onError, int max = 10)
        {
            // Both branches hand back the same result type, so callers treat global and friend
            // lists alike.
            if (global)
                PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = StatisticName(key), MaxResultsCount = max, ProfileConstraints = profile }, onSuccess, Failed("leaderboard " + key, onError));
            else
                PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest { StatisticName = StatisticName(key), MaxResultsCount = max, ProfileConstraints = profile }, onSuccess, Failed("friend leaderboard " + key, onError));
        }

        public static void GetLeaderboardAroundPlayer(string key, bool global, Action<GetLeaderboardResult> onSuccess, Action<PlayFabError> onError, int max = 10)
        {
            // A non-global request falls back to the plain friend leaderboard, not a window around
            // the player.
            if (!global)
            {
                GetLeaderboard(key, false, onSuccess, onError, max);
                return;
            }
            var request = new GetLeaderboardAroundPlayerRequest { StatisticName = StatisticName(key), MaxResultsCount = max, ProfileConstraints = profile };
            // Only Leaderboard is copied into a GetLeaderboardResult, so the around-player call
            // shares the callback type of GetLeaderboard.
            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result => onSuccess(new GetLeaderboardResult { Leaderboard = result.Leaderboard }), Failed("leaderboard around " + key, onError));
        }

        public static void GetFriends(Action<GetFriendsListResult> onSuccess, Action<PlayFabError> onError)
        {
            PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest { ProfileConstraints = profile }, onSuccess, Failed("friends", onError));
        }

        public static void GetUserInfo(string id, Action<User> onSuccess, Action<PlayFabError> onError)
        {
            // Two chained requests: the user data is read only after the profile succeeds. Either
            // failure logs its own label and calls onError, and onSuccess then never runs.
            PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = id, ProfileConstraints = profile }, result =>
                PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = id }, data =>
                {
                    var user = User.FromPlayFab(result.PlayerProfile, data.Data);
                    // The id is set after FromPlayFab, so it always matches the id that was
                    // requested.
                    user.id = id;
                    onSuccess(user);
                }, Failed("user data " + id, onError)), Failed("profile " + id, onError));
        }

        // Both callbacks get the message to show.
        public static void PromoCode(string code, Action<string> onSuccess, Action<string> onError)
        {
            // Errors here skip Failed, so they are not logged; the caller gets the raw server
            // message.
            PlayFabClientAPI.RedeemCoupon(new RedeemCouponRequest { CouponCode = code.Trim() }, result =>
            {
                // Items without a display name fall back to their item id.
                var names = result.GrantedItems.ConvertAll(item => string.IsNullOrEmpty(item.DisplayName) ? item.ItemId : item.DisplayName);
                // The result uses the translator's "template|argument" form: items "Gold" and
                // "Hat" give "You got {0}.|Gold + Hat".
                onSuccess("You got {0}.|" + string.Join(" + ", names.ToArray()));
            }, error => onError(error.ErrorMessage));
        }

        public static void GetData(List<string> keys, Action<GetUserDataResult> onSuccess)
        {
            // On failure onSuccess is never called; the error is only logged.
            PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = keys }, onSuccess, Failed("get data", null));
        }

        public static void SetData(Dictionary<string, string> data, Action onSuccess)
        {
            // onSuccess is optional, and a failed write is only logged.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, result =>
            {
                if (onSuccess != null)
                    onSuccess();
            }, Failed("set data", null));
        }

        // Keys without a statistic number in the settings are not sent.
        public static void UpdateStatistics(Dictionary<string, int> values)
        {
            var settings = SingletonScriptable<GameserverSettings>.Instance;
            var updates = new List<StatisticUpdate>();
            foreach (var item in values)
            {
                // A negative id marks a key with no statistic: {"distance": 120, "unmapped": 5}
                // sends one update, named after distance's number.
                int id = settings.GetLeaderboardId(item.Key);
                if (id >= 0)
                    updates.Add(new StatisticUpdate { StatisticName = id.ToString(), Value = item.Value });
            }
            // An empty or fully unmapped dictionary sends no request at all.
            if (updates.Count > 0)
                PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = updates }, null, Failed("statistics", null));
        }
    }
}

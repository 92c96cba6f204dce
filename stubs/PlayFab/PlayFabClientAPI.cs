// Stand-in for the PlayFab SDK's client API (written from the calls of the game's server layer), answered by the
// in-memory title of PlayFabServer. Answers come on the next frame, as a web reply would; with the device offline
// every call fails, and every call but a login needs a signed-in player.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using Player = PlayFab.PlayFabServer.Player;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        static Player session;

        public static bool IsClientLoggedIn() { return session != null; }
        public static void ForgetAllCredentials() { session = null; }

        class Failure : Exception
        {
            public readonly PlayFabErrorCode code;
            public Failure(PlayFabErrorCode code, string message) : base(message) { this.code = code; }
        }

        static void Call<T>(bool needsLogin, Func<T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabError error = null;
            T result = default(T);
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    throw new Failure(PlayFabErrorCode.ServiceUnavailable, "Cannot resolve destination host");
                // With no signed-in player, this stub reports NotAuthenticated through
                // errorCallback. The SDK instead throws a PlayFabException at the call itself and
                // invokes neither callback.
                if (needsLogin && session == null) throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                result = work();
                PlayFabServer.Save();
            }
            catch (Failure f) { error = new PlayFabError { Error = f.code, ErrorMessage = f.Message, HttpCode = f.code == PlayFabErrorCode.ServiceUnavailable ? 503 : 400 }; }
            Engine.RunOnMainThread(() =>
            {
                if (error == null) resultCallback?.Invoke(result);
                else errorCallback?.Invoke(error);
            });
        }

        static Player Target(string playFabId)
        {
            if (playFabId == null) return session;
            return PlayFabServer.Find(playFabId) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
        }

        static LoginResult Login(Func<Player, bool> match, bool? create, Action<Player> link)
        {
            var player = PlayFabServer.players.FirstOrDefault(match);
            bool created = player == null;
            if (created)
            {
                if (create != true) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                player = PlayFabServer.AddPlayer(null);
                link(player);
            }
            session = player;
            return new LoginResult { PlayFabId = player.Id, SessionTicket = player.Id + "-" + Guid.NewGuid().ToString("N"), NewlyCreated = created };
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(false, () =>
            {
                if (string.IsNullOrEmpty(request.AndroidDeviceId)) throw new Failure(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required");
                return Login(p => p.DeviceId == request.AndroidDeviceId, request.CreateAccount, p => p.DeviceId = request.AndroidDeviceId);
            }, resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(false, () =>
            {
                var user = Facebook.Unity.FB.UserIdOfToken(request.AccessToken) ?? throw new Failure(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
                return Login(p => p.FacebookId == user, request.CreateAccount, p => p.FacebookId = user);
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () => new GetPlayerProfileResult { PlayerProfile = Target(request.PlayFabId).Profile(request.ProfileConstraints) }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () =>
            {
                var p = Target(request.PlayFabId);
                // Each record carries only Value, and LastUpdated stays the default DateTime,
                // while the service fills in when the key was last written.
                return new GetUserDataResult
                {
                    DataVersion = p.DataVersion,
                    Data = p.Data.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value })
                };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () =>
            {
                foreach (var d in request.Data ?? new Dictionary<string, string>())
                    if (d.Value == null) session.Data.Remove(d.Key); else session.Data[d.Key] = d.Value;
                return new UpdateUserDataResult { DataVersion = ++session.DataVersion };
            }, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () =>
            {
                foreach (var s in request.Statistics) PlayFabServer.UpdateStatistic(session, s.StatisticName, s.Value);
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        static IEnumerable<T> Window<T>(List<T> list, int start, int? count) { return list.Skip(Math.Max(0, start)).Take(Math.Min(count ?? 10, 100)); }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () => new GetLeaderboardResult
            {
                Leaderboard = Window(PlayFabServer.Rank(request.StatisticName, PlayFabServer.players, request.ProfileConstraints), request.StartPosition, request.MaxResultsCount).ToList()
            }, resultCallback, errorCallback);
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () =>
            {
                var who = PlayFabServer.players.Where(p => p == session || session.Friends.Contains(p.Id));
                return new GetLeaderboardResult { Leaderboard = Window(PlayFabServer.Rank(request.StatisticName, who, request.ProfileConstraints), request.StartPosition, request.MaxResultsCount).ToList() };
            }, resultCallback, errorCallback);
        }

        // A window centred on the player; a player without the statistic stands last with 0.
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () =>
            {
                var player = Target(request.PlayFabId);
                var board = PlayFabServer.Rank(request.StatisticName, PlayFabServer.players, request.ProfileConstraints);
                int at = board.FindIndex(e => e.PlayFabId == player.Id);
                if (at < 0)
                {
                    at = board.Count;
                    board.Add(new PlayerLeaderboardEntry { PlayFabId = player.Id, DisplayName = player.DisplayName, Position = at, Profile = player.Profile(request.ProfileConstraints) });
                }
                int count = Math.Min(request.MaxResultsCount ?? 10, 100);
                return new GetLeaderboardAroundPlayerResult { Leaderboard = Window(board, Math.Min(at - count / 2, board.Count - count), count).ToList() };
            }, resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () => new GetFriendsListResult
            {
                Friends = session.Friends.Select(PlayFabServer.Find).Where(f => f != null)
                    .Select(f => new FriendInfo { FriendPlayFabId = f.Id, TitleDisplayName = f.DisplayName, Profile = f.Profile(request.ProfileConstraints) }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () =>
            {
                if (string.IsNullOrEmpty(request.EventName)) throw new Failure(PlayFabErrorCode.InvalidParams, "EventName is required");
                session.Events.Add(new WriteClientPlayerEventRequest { EventName = request.EventName, Body = new Dictionary<string, object>(request.Body ?? new Dictionary<string, object>()) });
                return new WriteEventResponse { EventId = session.Id + "-" + session.Events.Count };
            }, resultCallback, errorCallback);
        }

        public static void RedeemCoupon(RedeemCouponRequest request, Action<RedeemCouponResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () =>
            {
                var item = PlayFabServer.Redeem(session, request.CouponCode) ?? throw new Failure(PlayFabErrorCode.CouponCodeNotFound, "Coupon code not found");
                return new RedeemCouponResult { GrantedItems = new List<ItemInstance> { item } };
            }, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(true, () => PlayFabServer.RunCloudScript(session, request.FunctionName, request.FunctionParameter), resultCallback, errorCallback);
        }
    }
}

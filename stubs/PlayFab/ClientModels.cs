// Stand-in for the PlayFab SDK's client models (written from the calls of the game and its server layer; plain data).
using System;
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>
    /// Members here take the default values 0 to 7, unlike the SDK's enum, whose members carry
    /// PlayFab's own numeric error codes, so casts to int differ.
    /// </summary>
    public enum PlayFabErrorCode { Success, ServiceUnavailable, NotAuthenticated, AccountNotFound, InvalidFacebookToken, CouponCodeNotFound, CloudScriptNotFound, InvalidParams }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        /// <summary>
        /// This stub has no ErrorDetails, so the report is only the code name and the message,
        /// where the SDK's report also lists the error details.
        /// </summary>
        public string GenerateErrorReport() { return Error + ": " + ErrorMessage; }
        public override string ToString() { return GenerateErrorReport(); }
    }
}

namespace PlayFab.ClientModels
{
    public enum LoginIdentityProvider { Unknown, PlayFab, Custom, GameCenter, GooglePlay, Steam, XBoxLive, PSN, Kongregate, Facebook, IOSDevice, AndroidDevice }

    /// <summary>
    /// Holds only three of the SDK's LoginResult fields; the entity token and the login payload are
    /// absent.
    /// </summary>
    public class LoginResult { public string PlayFabId; public string SessionTicket; public bool NewlyCreated; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public string AndroidDevice; public string OS; public bool? CreateAccount; }
    public class LoginWithFacebookRequest { public string AccessToken; public bool? CreateAccount; }

    public class PlayerProfileViewConstraints { public bool ShowDisplayName; public bool ShowAvatarUrl; public bool ShowLinkedAccounts; public bool ShowStatistics; }
    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public string AvatarUrl;
        public List<LinkedPlatformAccountModel> LinkedAccounts;
        public List<StatisticModel> Statistics;
    }
    public class LinkedPlatformAccountModel { public LoginIdentityProvider? Platform; public string PlatformUserId; }
    public class StatisticModel { public string Name; public int Value; public int Version; }

    public class GetPlayerProfileRequest { public string PlayFabId; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }

    public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; public uint DataVersion; }
    public class UserDataRecord { public string Value; public DateTime LastUpdated; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { public uint DataVersion; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetFriendLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public string PlayFabId; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int Position; public int StatValue; public PlayerProfileModel Profile; }

    public class GetFriendsListRequest { public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; public PlayerProfileModel Profile; }

    public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; }
    public class WriteEventResponse { public string EventId; }

    public class RedeemCouponRequest { public string CouponCode; }
    public class RedeemCouponResult { public List<ItemInstance> GrantedItems; }
    public class ItemInstance { public string ItemId; public string ItemInstanceId; public string DisplayName; }

    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
    public class ExecuteCloudScriptResult { public string FunctionName; public object FunctionResult; public ScriptExecutionError Error; }
    public class ScriptExecutionError { public string Error; public string Message; }
}

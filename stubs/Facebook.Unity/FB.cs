// Stand-in for the Facebook SDK for Unity (written from the game's calls): no one is signed in until a test's own
// call (or the player's --facebook) signs a user in; a share needs a signed-in user and is recorded.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IShareResult : IResult { string PostId { get; } }

    class Result : ILoginResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
        public string PostId { get; set; }
    }

    public class AccessToken
    {
        internal AccessToken(string token, string userId) { TokenString = token; UserId = userId; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
    }

    public static class FB
    {
        static readonly Dictionary<string, string> issued = new Dictionary<string, string>();
        // Every link shared through the dialog, in order.
        public static readonly List<Uri> SharedLinks = new List<Uri>();
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        // The login dialog: it confirms the account signed in on the device; with none it is cancelled.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var token = AccessToken.CurrentAccessToken;
            callback?.Invoke(token != null
                ? new Result { AccessToken = token, RawResult = "{\"user_id\":\"" + token.UserId + "\"}" }
                : new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            var result = new Result();
            if (!IsLoggedIn) result.Error = "User is not logged in";
            else
            {
                SharedLinks.Add(contentURL);
                result.PostId = AccessToken.CurrentAccessToken.UserId + "_" + SharedLinks.Count;
                result.RawResult = "{\"id\":\"" + result.PostId + "\"}";
            }
            callback?.Invoke(result);
        }

        // A test's own call, or the player's --facebook: the given Facebook user signs in on the device.
        public static void SignInForTest(string userId)
        {
            var token = "EAAB" + Guid.NewGuid().ToString("N");
            issued[token] = userId;
            AccessToken.CurrentAccessToken = new AccessToken(token, userId);
        }
        // A test's own call: forgets every session, token and share.
        public static void ResetForTest()
        {
            AccessToken.CurrentAccessToken = null;
            issued.Clear();
            SharedLinks.Clear();
            IsInitialized = false;
        }
        // What Facebook tells a server that checks a token: the user it was issued to, or null.
        internal static string UserIdOfToken(string token)
        {
            return token != null && issued.TryGetValue(token, out var user) ? user : null;
        }
    }

    public static class Utilities
    {
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static long TotalSeconds(DateTime dateTime) { return (long)(dateTime.ToUniversalTime() - epoch).TotalSeconds; }
    }
}

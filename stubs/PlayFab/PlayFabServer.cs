// Stand-in for the PlayFab title's server side: the players it holds (accounts, user data, statistics, friends,
// inventory, events, pushes) and its coupon catalogue, in memory; kept in a folder between runs when the host names
// one (KeepIn). Tests seed it through these calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabServer
    {
        public class Player
        {
            public string Id, DisplayName, AvatarUrl, DeviceId, FacebookId, GoogleId;
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public readonly List<string> Friends = new List<string>();
            public readonly List<ItemInstance> Inventory = new List<ItemInstance>();
            public readonly List<WriteClientPlayerEventRequest> Events = new List<WriteClientPlayerEventRequest>();
            public readonly List<(string title, string message, string from)> Pushes = new List<(string, string, string)>();
            public uint DataVersion;

            internal PlayerProfileModel Profile(PlayerProfileViewConstraints show)
            {
                var p = new PlayerProfileModel { PlayerId = Id, DisplayName = show == null || show.ShowDisplayName ? DisplayName : null };
                if (show == null) return p;
                if (show.ShowAvatarUrl) p.AvatarUrl = AvatarUrl;
                if (show.ShowLinkedAccounts)
                {
                    p.LinkedAccounts = new List<LinkedPlatformAccountModel>();
                    if (DeviceId != null) p.LinkedAccounts.Add(new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.AndroidDevice, PlatformUserId = DeviceId });
                    if (FacebookId != null) p.LinkedAccounts.Add(new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Facebook, PlatformUserId = FacebookId });
                    if (GoogleId != null) p.LinkedAccounts.Add(new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.GooglePlay, PlatformUserId = GoogleId });
                }
                if (show.ShowStatistics) p.Statistics = Statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList();
                return p;
            }
        }

        internal static readonly List<Player> players = new List<Player>();
        static readonly Dictionary<string, ItemInstance> coupons = new Dictionary<string, ItemInstance>();
        static int nextId;
        static string file;

        class Stored { public List<Player> players; public Dictionary<string, ItemInstance> coupons; public int nextId; }

        public static IReadOnlyList<Player> Players { get { return players; } }

        // Forgets every player, coupon and session, and the folder.
        public static void Reset()
        {
            players.Clear();
            coupons.Clear();
            nextId = 0;
            file = null;
            PlayFabClientAPI.ForgetAllCredentials();
        }

        // Takes up what the title held in the folder at its last run; every change is written back there.
        public static void KeepIn(string folder)
        {
            Reset();
            file = Path.Combine(folder, "playfab-title.json");
            if (!File.Exists(file)) return;
            var stored = JsonConvert.DeserializeObject<Stored>(File.ReadAllText(file));
            players.AddRange(stored.players);
            foreach (var c in stored.coupons) coupons.Add(c.Key, c.Value);
            nextId = stored.nextId;
        }

        internal static void Save()
        {
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(new Stored { players = players, coupons = coupons, nextId = nextId }, Formatting.Indented));
        }

        // A player the title already holds, with the accounts linked to it.
        public static Player AddPlayer(string displayName, string facebookId = null, string googleId = null, string avatarUrl = null, string deviceId = null)
        {
            // Player IDs here count up from a fixed base and are printed as 16 hex digits, so they
            // are sequential and predictable, whereas the real PlayFab service issues its own IDs.
            var p = new Player { Id = (0x5A0000 + ++nextId).ToString("X16"), DisplayName = displayName, FacebookId = facebookId, GoogleId = googleId, AvatarUrl = avatarUrl, DeviceId = deviceId };
            players.Add(p);
            return p;
        }
        public static Player Find(string id) { return players.FirstOrDefault(p => p.Id == id); }
        public static void AddFriend(Player player, Player friend) { if (!player.Friends.Contains(friend.Id)) player.Friends.Add(friend.Id); }
        // A code of the catalogue: redeeming it once grants the item.
        public static void AddCoupon(string code, string itemId, string displayName) { coupons[code] = new ItemInstance { ItemId = itemId, DisplayName = displayName }; Save(); }

        // Statistics keep their highest value, as the title's leaderboards are set up (aggregation "Max").
        internal static void UpdateStatistic(Player p, string name, int value)
        {
            p.Statistics[name] = p.Statistics.TryGetValue(name, out var old) ? Math.Max(old, value) : value;
        }

        // Ranked from the stored statistics: higher first, ties in the order the players joined; positions from 0.
        internal static List<PlayerLeaderboardEntry> Rank(string statistic, IEnumerable<Player> who, PlayerProfileViewConstraints show)
        {
            return who.Where(p => p.Statistics.ContainsKey(statistic))
                .OrderByDescending(p => p.Statistics[statistic]).ThenBy(p => players.IndexOf(p))
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.Id, DisplayName = p.DisplayName, Position = i, StatValue = p.Statistics[statistic], Profile = p.Profile(show) })
                .ToList();
        }

        internal static ItemInstance Redeem(Player p, string code)
        {
            if (code == null || !coupons.TryGetValue(code, out var item)) return null;
            coupons.Remove(code);
            var granted = new ItemInstance { ItemId = item.ItemId, DisplayName = item.DisplayName, ItemInstanceId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
            p.Inventory.Add(granted);
            return granted;
        }

        // The title's CloudScript: "sendPush" {recipient, title, message} queues a push for another player.
        internal static ExecuteCloudScriptResult RunCloudScript(Player caller, string function, object parameter)
        {
            var result = new ExecuteCloudScriptResult { FunctionName = function };
            // Only a parameter that is already an IDictionary<string, object> yields arguments.
            // Any other object, such as an anonymous type, is treated as empty here, so
            // "recipient" is missing and the call ends with "Player  not found". The real client
            // SDK would serialise such an object to JSON for the script.
            var args = parameter as IDictionary<string, object> ?? new Dictionary<string, object>();
            if (function != "sendPush")
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + function + " was found to execute" };
                return result;
            }
            args.TryGetValue("recipient", out var to);
            var recipient = Find(to as string);
            if (recipient == null)
            {
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = "Player " + to + " not found" };
                return result;
            }
            args.TryGetValue("title", out var title);
            args.TryGetValue("message", out var message);
            recipient.Pushes.Add((title as string, message as string, caller.Id));
            result.FunctionResult = recipient.Pushes.Count;
            return result;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Beldera.Gameserver.Model;
using Newtonsoft.Json;
using UnityEngine;

namespace Beldera.Gameserver
{
    // The player's own user. A change applies here at once, is kept on the device (PlayerPrefs) for the next start and
    // goes to the server while signed in; what changed offline goes at the next sign-in. Statistics and achievements
    // only grow, as on the server.
    public class LocalUser : User
    {
        const string achievementsKey = "achievements";
        const string prefsKey = "gameserver.user";
        [JsonProperty]
        readonly HashSet<string> unsentData = new HashSet<string>();

        // The user this device kept at its last change; User's own deserialising rebuilds its data and achievements.
        internal static LocalUser Load()
        {
            return JsonConvert.DeserializeObject<LocalUser>(PlayerPrefs.GetString(prefsKey, "{}"));
        }

        void Save()
        {
            OnBeforeSerialize(default(StreamingContext));
            PlayerPrefs.SetString(prefsKey, JsonConvert.SerializeObject(new { id, name, icon, data, statistic, unsentData }));
        }

        public void UpdateAchievement(string key, float progress)
        {
            progress = Mathf.Clamp01(progress);
            float old;
            if (achievements.TryGetValue(key, out old) && old >= progress)
                return;
            achievements[key] = progress;
            SetData(achievementsKey, JsonConvert.SerializeObject(achievements));
        }

        public void UpdateUserData(string key, int value)
        {
            SetData(key, value.ToString());
        }

        public void UpdateStatistics(Dictionary<string, int> values)
        {
            var raised = new Dictionary<string, int>();
            foreach (var item in values)
            {
                var key = item.Key.ToUpper();
                if (!statistic.ContainsKey(key) || statistic[key] < item.Value)
                    raised[key] = item.Value;
            }
            SetStatistic(raised);
            Save();
            if (raised.Count > 0 && GameserverManager.IsAuthenticated)
                API.UpdateStatistics(raised);
        }

        void SetData(string key, string value)
        {
            userData[key] = value;
            if (GameserverManager.IsAuthenticated)
                API.SetData(new Dictionary<string, string> { { key, value } }, null);
            else
                unsentData.Add(key);
            Save();
        }

        // Takes the server's user and sends what this device holds beyond it.
        internal void SignedIn(User server)
        {
            var offlineStatistics = new Dictionary<string, int>(statistic);
            var offlineAchievements = new Dictionary<string, float>(achievements);
            var offlineData = unsentData.ToDictionary(key => key, key => userData[key]);
            unsentData.Clear();

            id = server.id;
            name = server.name;
            icon = server.icon;
            originalPlayer = server.originalPlayer;
            platformData.Clear();
            foreach (var data in server.platformData.Values)
                AddPlatformData(data);
            statistic.Clear();
            SetStatistic(server.statistic);
            LoadUserDataFromDictionary(server.userData);
            LoadAchievementsFromDictionary(new Dictionary<string, float>(server.achievements));

            UpdateStatistics(offlineStatistics);
            offlineData.Remove(achievementsKey);
            foreach (var item in offlineData)
                SetData(item.Key, item.Value);
            foreach (var item in offlineAchievements)
                UpdateAchievement(item.Key, item.Value);
            Save();
        }
    }
}

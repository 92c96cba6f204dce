/*
 * Holds a game user's profile, built either from a PlayFab profile through FromPlayFab or by
 * deserializing its data array, with key-value user data, achievement progress, statistics and
 * per-platform identities. Some user-data keys drive derived state: fb_id and google_id add
 * platform entries, and achievements holds a JSON map that is parsed into the achievements
 * dictionary. Serialization flattens userData into the data array, and deserialization rebuilds
 * userData from it. Profile images are requested from every registered platform manager, and the
 * first URL delivered is cached.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using AdvancedInspector;
using System.Runtime.Serialization;
using PlayFab.ClientModels;
using Beldera.Gameserver.Facebook;
using Beldera.Gameserver.GameService;

namespace Beldera.Gameserver.Model {
    [Serializable]
    public class User : IAPIResult {
        public string id;

        protected string _name = string.Empty;
        [SerializeField]
        [JsonProperty]
        [Inspect]
        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }
        protected string _icon;
        public virtual string icon
        {
            get { return _icon; }
            set { _icon = value; }
        }
        /// <summary>
        /// One entry per platform; AddPlatformData replaces an existing entry for the same platform
        /// instead of adding a second one.
        /// </summary>
        public readonly Dictionary<Platform, PlatformData> platformData = new Dictionary<Platform, PlatformData>();

        /// <summary>
        /// FromPlayFab stores the source profile here.
        /// </summary>
        public PlayerProfileModel originalPlayer;
        public virtual void AddPlatformData(PlatformData data)
        {
            // A repeated platform overwrites the old data and is only logged, so the last call
            // wins.
            if (platformData.ContainsKey(data.platform))
            {
                platformData[data.platform] = data;
                PridaVia.CLogger.LogFormat("#gameserver# User {0} (id: {2}) already containt platform data {1}.", this.name, data.platform,this.id);
            }
            else
            {
                platformData.Add(data.platform, data);
            }
        }
        public virtual void RemovePlatformData(PlatformData data)
        {
            // Removal matches on the platform key alone, so any entry for that platform is
            // dropped, not only this exact instance.
            this.platformData.Remove(data.platform);
        }

        public readonly Dictionary<string, string> userData = new Dictionary<string, string>();
        /// <summary>
        /// Progress per achievement; a value approximately equal to 1 counts as achieved, and
        /// anything else counts as in progress.
        /// </summary>
        public readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
        /// <summary>
        /// GetStatistic and SetStatistic upper-case keys, so lookups through them ignore case.
        /// </summary>
        public readonly Dictionary<string, int> statistic = new Dictionary<string, int>();
        public int GetAchievementCount()
        {
            if (this.achievements == null || this.achievements.Count == 0) return 0;

            int count = 0;
            foreach (var item in this.achievements)
            {
                // Mathf.Approximately tolerates float rounding, so a stored 0.9999999 still counts
                // while 0.5 does not.
                if (Mathf.Approximately(1, item.Value))
                {
                    count++;
                }
            }
            return count;
        }

        public bool IsAchieved(string key)
        {
            return this.achievements != null && this.achievements.ContainsKey(key) && Mathf.Approximately(1, this.achievements[key]);
        }

        public virtual string GetUserData(string key)
        {
            if (this.userData != null && this.userData.ContainsKey(key))
                return this.userData[key] == null ? string.Empty : this.userData[key];
            return string.Empty;
        }
        /// <summary>
        /// Flat key-value copy of userData used for serialization; it is current only right after
        /// OnBeforeSerialize runs.
        /// </summary>
        [SerializeField]
        public Data[] data;
        [OnSerializing]
        public void OnBeforeSerialize(StreamingContext context)
        {
            // The array is rebuilt from scratch on each serialization, so entries removed from
            // userData do not linger in it.
            data = new Data[this.userData.Count];
            int index = 0;
            foreach (var item in this.userData)
            {
                data[index++] = new Data(item.Key, item.Value);
            }
        }
        [OnDeserialized]
        public void OnAfterDeserialize(StreamingContext context)
        {
            // Clearing first makes the data array the only source of userData after
            // deserialization.
            this.userData.Clear();
            if (data != null)
            {
                foreach (var item in this.data)
                {
                    this.userData.Add(item.key, item.value);
                    // Each pair is post-processed after it is stored, so fb_id, google_id and
                    // achievements also update platform data and achievements.
                    PostProcessDataValue(item.key, ref item.value);
                }
            }
        }
        protected void PostProcessDataValue(string key, ref string value)
        {
            // Empty values are skipped, so a blank fb_id or google_id adds no platform entry.
            if (key == "fb_id" && value != string.Empty)
            {
                PridaVia.CLogger.LogFormat("#gameserver# adding facebook data");
                FacebookData data = new FacebookData() { id = value };
                this.AddPlatformData(data);
            }
            else if (key == "google_id" && value != string.Empty)
            {
                PridaVia.CLogger.LogFormat("#gameserver# adding google data");
                AndroidData data = new AndroidData() { id = value };
                this.AddPlatformData(data);
            }
            else if (key == "achievements" && value != string.Empty)
            {
                // Malformed JSON is caught and ignored, which leaves the achievements as they
                // were.
                try
                {

                    // The value is a JSON object mapping keys to progress; for example
                    // {"a":1,"b":0.5} yields one achieved entry and one partial entry.
                    var dict = JsonConvert.DeserializeObject<Dictionary<string, float>>(value);
                    this.LoadAchievementsFromDictionary(dict);
                }
                catch (Exception)
                {
                }
            }
        }
        public void LoadAchievementsFromDictionary(Dictionary<string, float> data)
        {
            // This replaces rather than merges: existing progress is cleared first.
            this.achievements.Clear();

            foreach (var item in data)
            {
                if (Debug.isDebugBuild)
					Debug.LogFormat("#gameserver# setting achievemnt {0} to {1}", item.Key,  item.Value);
                this.achievements.Add(item.Key, item.Value);
            }
        }
        public void LoadUserDataFromDictionary(Dictionary<string, string> data)
        {
            // This replaces all user data, and no post-processing runs here, so platform data and
            // achievements are not derived from the new values.
            this.userData.Clear();

            foreach (var item in data)
            {
                this.userData.Add(item.Key, item.Value);
            }
        }
        public static string ValidateUsername(string username, string id)
        {
            // An empty name falls back to a nickname derived from the id, and to a fixed
            // placeholder when the id is empty too.
            if (string.IsNullOrEmpty(username))
            {
                if (string.IsNullOrEmpty(id)) return "Mr. Incognito";
                return NicknameGenerator.Instance.GetName(id);
            }
            return username;
        }

        public int GetStatistic(string key)
        {
            // Reading an unknown statistic inserts it with 0, so after GetStatistic("wins") the
            // dictionary holds WINS = 0.
            key = key.ToUpper();
            if (!this.statistic.ContainsKey(key))
            {
                this.statistic.Add(key, 0);
            }
            return statistic[key];
        }
        public void SetStatistic(Dictionary<string, int> data)
        {
            // This merges: keys in data overwrite or add entries, and keys absent from data keep
            // their current values.
            foreach (var item in data)
            {
                var key = item.Key.ToUpper();
                if (statistic.ContainsKey(key))
                {
                    statistic[key] = item.Value; 
                }
                else
                {
                    statistic.Add(key, item.Value);
                }
            }
        }
        /// <summary>
        /// Holds the first non-empty image URL a platform delivered; later calls reuse it without
        /// asking the platforms again.
        /// </summary>
        string imageUrlCache;
        public void LoadProfileImage(Action<string> afterLoad)
        {
            // The flag is local to this call, so only the first platform callback for this request
            // reaches afterLoad, and later answers are dropped.
            bool imageLoaded = false;
            if (!string.IsNullOrEmpty(imageUrlCache))
            {
                afterLoad(imageUrlCache);
                return;
            }
            // Every registered platform is asked, and whichever answers first decides the image.
            foreach (var manager in GameserverManager.platform)
            {
                GameserverManager.platform[manager.Key].GetProfileImageUrl(this, (platformImage) =>
                {
                    if (imageLoaded) return;
                    imageLoaded = true;
                    imageUrlCache = platformImage;
                    afterLoad(platformImage);
                });
            }
        }

        public static User FromPlayFab(PlayerProfileModel result, Dictionary<string, UserDataRecord> userData = null)
        {
            // Name and avatar come straight from the PlayFab profile; ValidateUsername is not
            // applied here.
            var user = new User()
            {
                name = result.DisplayName,
                icon = result.AvatarUrl,
            };
            user.originalPlayer = result;
            var settings = SingletonScriptable<GameserverSettings>.Instance;
            if (result.LinkedAccounts != null)
            {
                foreach (var item in result.LinkedAccounts)
                {
                    PridaVia.CLogger.LogFormat("#gameserver# deserialising platform {0} with id {1}", item.Platform, item.PlatformUserId);
                    // Only Google Play and Facebook linked accounts are kept. Each one is written
                    // to userData and turned into platform data, as deserialization does.
                    if (item.Platform == LoginIdentityProvider.GooglePlay)
                    {
                        user.userData.Add("google_id", item.PlatformUserId);
                        user.PostProcessDataValue("google_id", ref item.PlatformUserId);
                    }
                    else
                    if (item.Platform == LoginIdentityProvider.Facebook)
                    {
                        user.userData.Add("fb_id", item.PlatformUserId);
                        user.PostProcessDataValue("fb_id", ref item.PlatformUserId);
                    }
                }
            }
            if (result.Statistics != null)
            {
                foreach (var item in result.Statistics)
                {
                    PridaVia.CLogger.LogFormat("#gameserver# deserialising {0}", item.Name);

                    int statisticIndex = 0;
                    // Statistic names are parsed as numeric indices and mapped to leaderboard keys
                    // through the settings; names that are not numbers are skipped.
                    if (int.TryParse(item.Name, out statisticIndex))
                    {
                        PridaVia.CLogger.LogFormat("#gameserver# added {0}", settings.GetLeaderboardKey(statisticIndex));

                        user.statistic.Add(settings.GetLeaderboardKey(statisticIndex), item.Value);
                    }
                }

            }
            if (userData != null)
            {
                foreach (var item in userData)
                {
                    var value = item.Value.Value;
                    // Keys already set from linked accounts are not overwritten, and empty keys
                    // are not stored, yet every record is still post-processed with its own value.
                    if (!string.IsNullOrEmpty(item.Key) && !user.userData.ContainsKey(item.Key))
                    {
                        user.userData.Add(item.Key, value);
                    }
                    user.PostProcessDataValue(item.Key, ref value);
                }
            }
            return user;

        }
    }

    /// <summary>
    /// A serializable key-value pair that carries one userData entry in the data array.
    /// </summary>
    [Serializable]
    public class Data : IAPIResult
    {
        public string key;
        public string value;
        public Data()
        {

        }
        public Data(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
    [Serializable]
    public class AchievementProgress
    {
        public string key;
        public float value;
        public AchievementProgress()
        {

        }
        public AchievementProgress(string key, float value)
        {
            this.key = key;
            this.value = value;
        }
    }

    [Serializable]
    public class AchievementsContainer
    {
        public AchievementProgress[] data;

        public static AchievementsContainer FromDictionary(Dictionary<string, float> data)
        {
            // Flattens the dictionary into an array in enumeration order, with one
            // AchievementProgress per entry.
            var achievements = new AchievementsContainer() { data = new AchievementProgress[data.Count] };
            int index = 0;
            foreach (var dat in data)
            {
                achievements.data[index++] = new AchievementProgress(dat.Key, dat.Value);
            }

            return achievements;
        }
    }
}

using System;
using Beldera.Gameserver.Model;
using UnityEngine;

namespace Beldera.Gameserver
{
    // The server's setup: the achievements, the statistic number behind each leaderboard key, and how a player
    // without a picture is shown.
    public class GameserverSettings : SingletonScriptable<GameserverSettings>
    {
        [Serializable]
        public class LeaderboardSetup
        {
            public string key;
            public int id;
        }

        public Achievement[] achievements = new Achievement[0];
        public LeaderboardSetup[] leaderboards = new LeaderboardSetup[0];
        public Sprite defaultUserImage;
        public Color[] userColors = new Color[0];

        // -1 for a key without a number.
        public int GetLeaderboardId(string key)
        {
            foreach (var item in leaderboards)
                if (string.Equals(item.key, key, StringComparison.OrdinalIgnoreCase))
                    return item.id;
            PridaVia.CLogger.LogWarningFormat("#gameserver# no statistic number for leaderboard key {0}", key);
            return -1;
        }

        public string GetLeaderboardKey(int id)
        {
            foreach (var item in leaderboards)
                if (item.id == id)
                    return item.key;
            return id.ToString();
        }

        // The same name always gets the same colour.
        public static Color GetUserColorByName(string name)
        {
            var colors = Instance.userColors;
            if (colors.Length == 0)
                return Color.gray;
            return colors[(Animator.StringToHash(name ?? string.Empty) & int.MaxValue) % colors.Length];
        }
    }
}

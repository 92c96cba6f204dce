// Stand-in for UnityEngine.Analytics (written from the game's calls): remembers the calls it gets.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<string> userIds = new List<string>();

        public static void SetUserId(string userId) { userIds.Add(userId); }
    }
}

/*
 * Sets the analytics user id from the local user when sign-in happens, at most once per component.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
    /// <summary>
    /// this script is responsible for the game's analytics
    /// </summary>
    public class UserAnalytics : MonoBehaviour
    {
        private bool onceDataSent;

        public void Start()
        {
            GameserverManager.OnSignedIn += SendStats;
        }

        public void OnDestroy()
        {
            // Unhooks from the static event so that a destroyed component is not called.
            GameserverManager.OnSignedIn -= SendStats;
        }

        public void SendStats(Platform pl)
        {
            // Later sign-ins are ignored once this flag is set.
            if(!onceDataSent)
            {
                UnityEngine.Analytics.Analytics.SetUserId(GameserverManager.LocalUser.id);
                onceDataSent = true;
            }
        }
    }
}

/*
 * Binds each configured button to a sign-in with its platform and reports the outcome through the
 * two actions, which the login window assigns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Gameserver
{
    // The login form: each platform's button signs in with it. The login window sets what follows a sign-in or a
    // failed one.
    public class GameserverConnector : MonoBehaviour
    {
        [Serializable]
        public class PlatformButton
        {
            public Platform platform;
            public Button button;
        }

        public PlatformButton[] buttons = new PlatformButton[0];
        public System.Action afterSignIn;
        public System.Action afterSignFailed;

        void Awake()
        {
            foreach (var item in buttons)
            {
                // Each listener captures its own local copy, so every button signs in with its own
                // platform.
                var platform = item.platform;
                item.button.onClick.AddListener(() => SignIn(platform));
            }
        }

        public void SignIn(Platform platform)
        {
            // The signed-in user is ignored here; only the afterSignIn action is run.
            GameserverManager.SignIn(platform, user =>
            {
                if (afterSignIn != null)
                    afterSignIn();
            }, error =>
            {
                // The failure is logged with its platform before afterSignFailed runs, and both
                // actions may be left null.
                PridaVia.CLogger.LogWarningFormat<GameserverConnector>("#login# sign-in on {0} failed: {1}", platform, error);
                if (afterSignFailed != null)
                    afterSignFailed();
            });
        }

        public void SignOut()
        {
            GameserverManager.SignOut();
        }
    }
}

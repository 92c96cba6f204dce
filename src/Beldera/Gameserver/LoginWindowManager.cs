/*
 * Signs the user in silently through each platform that can be authorised, showing a spinner
 * meanwhile. It falls back to its login content when no platform can authorise the user or sign-in
 * fails. ShowLogin counts the platforms it queries and the answers that come back, so the fallback
 * waits for every queried platform. The fallback hands the caller's actions to the required
 * GameserverConnector and opens the confirmation window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Beldera.Gameserver
{
    /// <summary>
    /// The attribute makes Unity add a GameserverConnector alongside this component, which
    /// ShowContentLogin relies on when it calls GetComponent.
    /// </summary>
    [RequireComponent(typeof(GameserverConnector))]
    public class LoginWindowManager : Confirmator.ConfirmationManager
    {
        public GameObject spinner;
        public GameObject content;

        /// <summary>
        /// Set on enable and cleared on destroy only if it still points at this object, so
        /// destroying an older instance does not wipe a newer one.
        /// </summary>
        public static LoginWindowManager loginInstance;

        public void OnEnable()
        {
            loginInstance = this;
        }

        /// <summary>
        /// These hold the number of platforms queried by the current ShowLogin call and the number
        /// of answers counted so far; both are reset at the start of each call.
        /// </summary>
        private int tryCount;
        private int returnCount;
        public void Start()
        {
            que = new Queue<Confirmator.Confirmation> ();
            animateWindow (1f);
        }

        public void ShowLogin(Action afterSignIn, Action onCancelOrError)
        {
            tryCount = 0;
            returnCount = 0;
            // This flag is shared by every callback of this call; the first platform to confirm
            // the user sets it, and all later answers then do nothing.
            bool authorised = false;

            PridaVia.CLogger.Log<GameserverConnector> ("#login window# start login");

            foreach (var platform in GameserverManager.platform) 
            {
                KeyValuePair<Platform, PlatformManager> currentPlatform = platform;

                PridaVia.CLogger.LogFormat<GameserverConnector> ("#login window# test platform {0}", platform.Key);

                if (!platform.Value.CanBeAuthorised ()) {
                    continue;
                }

                PridaVia.CLogger.LogFormat<GameserverConnector> ("#login window# platform {0} can be authorised", platform.Key);

                if (spinner != null)
                {
                    spinner.SetActive(true);
                }
                if (content != null)
                {
                    content.SetActive(false);
                }

                tryCount++;
                

                // Example with two queried platforms that both report no authorisation: the first
                // answer raises returnCount to 1, which differs from tryCount 2, so only the
                // second answer opens the login content.
                platform.Value.CheckIfUserIsAuthorised(() => {


                    PridaVia.CLogger.LogFormat<GameserverConnector> ("#login window# user can be authorised on platform {0}", currentPlatform.Key);
                    //if user is authorised - just sign in
                    if (authorised) {
                        PridaVia.CLogger.LogFormat<GameserverConnector> ("#login window# user already authorised, cancel authorization with platform {0}.", currentPlatform.Key);
                        return;
                    }

                    returnCount++;
                    authorised = true;
                    // If the silent sign-in fails, the manual login content is shown instead, with
                    // the same caller actions.
                    GameserverManager.SignIn (currentPlatform.Key, (user) => {
                        PridaVia.CLogger.LogFormat<GameserverConnector> ("#login window# signed on platform {0}", currentPlatform.Key);
                        if (spinner != null) 
                        {
                            spinner.SetActive (false);
                        }
                        hideConfirm();
                        if (afterSignIn != null)
                        {
                            afterSignIn();
                        }

                    }, (error) =>
                    {
                        PridaVia.CLogger.LogFormat<GameserverConnector> ("#login window# sign failed on platform {0}", currentPlatform.Key);
                        ShowContentLogin( afterSignIn, onCancelOrError);


                    });
                }, () => {
                    //if user CAN NOT be authorised - show dialog "log-in"
                    PridaVia.CLogger.LogFormat<GameserverConnector> ("#login window# user CAN NOT be authorised on platform {0}", platform.Key);

                    if (authorised) {
                        return;
                    }

                    returnCount++;
                    //wait till all platforms return
                    if (returnCount != tryCount) {
                        return;
                    }

                    ShowContentLogin( afterSignIn, onCancelOrError);
                });
            }

            // No platform could be authorised, so no callback will arrive, and the login content
            // is shown right away.
            if (tryCount == 0) 
            {

                ShowContentLogin( afterSignIn, onCancelOrError);
            }
        }

        private void ShowContentLogin(Action afterSignIn, Action onCancelOrError)
        {
            if (spinner != null)
            {
                spinner.SetActive(false);
            }

            if (content != null)
            {
                content.SetActive(true);
            }

            cancelAction = onCancelOrError;

            var connector = GetComponent<GameserverConnector>();
            
            // Both connector callbacks close the window before running the caller's action, and
            // they replace whatever callbacks the connector held before.
            connector.afterSignIn = () =>
            {
                HideLogin();
                if (afterSignIn != null)
                {
                    afterSignIn();
                }
            };

            connector.afterSignFailed = () =>
            {
                HideLogin();
                if (onCancelOrError != null)
                {
                    onCancelOrError();
                }
            };
            showConfirm();
        }

        public void HideLogin()
        {
            hideConfirm();
        }
        
        public void OnDestroy()
        {
            if (loginInstance == this)
            {
                loginInstance = null;
            }
        }
    }
}

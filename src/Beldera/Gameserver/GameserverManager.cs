/*
 * Keeps one sign-in to the PlayFab server per engine run, shared in static fields that every
 * public member first sets up through Check. SignIn picks the platform's manager, lets it log in,
 * fetches the server's user by its PlayFab id, and only then marks the player signed in, merges
 * that user into LocalUser and raises the events. SignOut ends the platform session and the
 * PlayFab credentials, replaces LocalUser with an empty user and raises OnSignedOut.
 */
using System;
using System.Collections.Generic;
using Beldera.Gameserver.Facebook;
using Beldera.Gameserver.Model;
using PlayFab;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Beldera.Gameserver
{
    // Who is signed in to the game server and on which platform. LocalUser is the player's user, also while offline;
    // each start of the game (a new engine run) begins signed out, with the user the device kept.
    public static class GameserverManager
    {
        /// <summary>
        /// A null marker, never made yet or destroyed when a new run began, makes Check reset all
        /// the state below.
        /// </summary>
        static GameObject run;
        static LocalUser localUser;
        static bool authenticated;
        static Platform signedPlatform;
        static Dictionary<Platform, PlatformManager> platforms;
        static Action<Platform> signedIn;
        static Action<Platform> signedOut;

        public static event Action<Platform> OnSignedIn
        {
            add { Check(); signedIn += value; }
            remove { Check(); signedIn -= value; }
        }

        public static event Action<Platform> OnSignedOut
        {
            add { Check(); signedOut += value; }
            remove { Check(); signedOut -= value; }
        }

        public static LocalUser LocalUser
        {
            get { Check(); return localUser; }
        }

        public static bool IsAuthenticated
        {
            // Both must hold: the flag SignIn sets and a live PlayFab session, which
            // ForgetAllCredentials ends.
            get { Check(); return authenticated && PlayFabClientAPI.IsClientLoggedIn(); }
        }

        public static Dictionary<Platform, PlatformManager> platform
        {
            get { Check(); return platforms; }
        }

        // The state belongs to one run of the engine: a marker object tells when a new run began.
        static void Check()
        {
            if (run != null)
                return;
            run = new GameObject("~gameserver") { hideFlags = HideFlags.HideAndDontSave };
            Object.DontDestroyOnLoad(run);
            PlayFabClientAPI.ForgetAllCredentials();
            localUser = LocalUser.Load();
            authenticated = false;
            // Handlers from an earlier run are dropped; the add accessors call Check first, so a
            // new subscription survives this reset.
            signedIn = null;
            signedOut = null;
            // Only these two platforms can sign in; any other Platform makes SignIn report an
            // error.
            platforms = new Dictionary<Platform, PlatformManager>
            {
                { Platform.Facebook, new FacebookPlatformManager() },
                { Platform.Android, new DevicePlatformManager() },
            };
        }

        // Signs in on the platform, then loads the player from the server into LocalUser.
        public static void SignIn(Platform platform, Action<LocalUser> onSuccess, Action<string> onError)
        {
            Check();
            PlatformManager manager;
            if (!platforms.TryGetValue(platform, out manager))
            {
                onError("No sign-in on " + platform);
                return;
            }
            // A failing platform login or user request goes to onError and leaves the sign-in
            // state unchanged; onError must not be null.
            manager.Login(login => API.GetUserInfo(login.PlayFabId, user =>
            {
                // Switching platform while signed in: listeners hear the old platform sign out
                // before the new one signs in.
                if (authenticated && signedPlatform != platform)
                {
                    authenticated = false;
                    Raise(signedOut, signedPlatform);
                }
                authenticated = true;
                signedPlatform = platform;
                // Runs after authenticated is set, so the offline changes LocalUser sends here
                // pass its IsAuthenticated check.
                localUser.SignedIn(user);
                PridaVia.CLogger.LogFormat("#gameserver# signed in as {0} on {1}", user.id, platform);
                Raise(signedIn, platform);
                if (onSuccess != null)
                    onSuccess(localUser);
            }, error => onError(error.ErrorMessage)), onError);
        }

        public static void SignOut()
        {
            Check();
            // Without a sign-in nothing happens and no OnSignedOut is raised.
            if (!authenticated)
                return;
            platforms[signedPlatform].SignOut();
            PlayFabClientAPI.ForgetAllCredentials();
            authenticated = false;
            localUser = new LocalUser();
            Raise(signedOut, signedPlatform);
        }

        static void Raise(Action<Platform> handlers, Platform platform)
        {
            if (handlers != null)
                handlers(platform);
        }
    }
}

/*
 * Signs players in through the Facebook SDK, then into PlayFab with the Facebook token, creating
 * the PlayFab account if it does not exist yet. It also builds profile picture URLs from Facebook
 * ids.
 */
using System;
using System.Collections.Generic;
using Beldera.Gameserver.Model;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;

namespace Beldera.Gameserver.Facebook
{
    public class FacebookPlatformManager : PlatformManager
    {
        /// <summary>
        /// Read permissions asked for at every login.
        /// </summary>
        static readonly List<string> permissions = new List<string> { "public_profile", "user_friends" };

        public FacebookPlatformManager()
        {
            // Initializes the SDK only once, even when several managers are created.
            if (!FB.IsInitialized)
                FB.Init();
        }

        public override bool CanBeAuthorised()
        {
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        public override void CheckIfUserIsAuthorised(Action yes, Action no)
        {
            // IsLoggedIn is checked first, so the token is read only while a login exists.
            if (FB.IsLoggedIn && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
                yes();
            else
                no();
        }

        public override void Login(Action<LoginResult> onSuccess, Action<string> onError)
        {
            FB.LogInWithReadPermissions(permissions, result =>
            {
                // Cancellation, an SDK error or a missing token all end in onError, and PlayFab is
                // never called.
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
                {
                    // A cancelled login reports a fixed message; other failures pass the SDK's
                    // error text.
                    onError(result.Cancelled ? "Facebook login cancelled" : result.Error);
                    return;
                }
                var request = new LoginWithFacebookRequest { AccessToken = result.AccessToken.TokenString, CreateAccount = true };
                PlayFabClientAPI.LoginWithFacebook(request, onSuccess, error => onError(error.ErrorMessage));
            });
        }

        public override void SignOut()
        {
            FB.LogOut();
        }

        public override void GetProfileImageUrl(User user, Action<string> afterLoad)
        {
            PlatformData data;
            // Users with no Facebook entry get no callback at all.
            if (user.platformData.TryGetValue(Platform.Facebook, out data))
                GetProfileImageUrl(data.id, afterLoad);
        }

        // The Graph picture of a Facebook user.
        public static void GetProfileImageUrl(string fbId, Action<string> afterLoad)
        {
            // No request is made; the Graph URL is built directly from the id.
            afterLoad("https://graph.facebook.com/" + fbId + "/picture?type=large");
        }
    }
}

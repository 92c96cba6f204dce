using System;
using Beldera.Gameserver.Model;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Beldera.Gameserver
{
    // One per platform: tells whether the device holds the player's session there, and signs the game in to the
    // server with that account.
    public abstract class PlatformManager
    {
        // True while the device holds a session of this platform that can sign the game in.
        public abstract bool CanBeAuthorised();

        public abstract void CheckIfUserIsAuthorised(Action yes, Action no);

        // Signs in on the platform (with its own dialog when needed), then to the server with that account.
        public abstract void Login(Action<LoginResult> onSuccess, Action<string> onError);

        public virtual void SignOut()
        {
        }

        // Answers with the URL of the user's picture on this platform; a platform holding none does not answer.
        public virtual void GetProfileImageUrl(User user, Action<string> afterLoad)
        {
        }
    }

    // The device's own account (a guest): the server knows it by the device id. Once signed in, later starts sign
    // in silently.
    public class DevicePlatformManager : PlatformManager
    {
        const string signedInKey = "gameserver.device";

        public override bool CanBeAuthorised()
        {
            return PlayerPrefs.GetInt(signedInKey, 0) == 1;
        }

        public override void CheckIfUserIsAuthorised(Action yes, Action no)
        {
            if (CanBeAuthorised())
                yes();
            else
                no();
        }

        public override void Login(Action<LoginResult> onSuccess, Action<string> onError)
        {
            var request = new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, AndroidDevice = SystemInfo.deviceModel, CreateAccount = true };
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, result =>
            {
                PlayerPrefs.SetInt(signedInKey, 1);
                onSuccess(result);
            }, error => onError(error.ErrorMessage));
        }

        public override void SignOut()
        {
            PlayerPrefs.DeleteKey(signedInKey);
        }

        public override void GetProfileImageUrl(User user, Action<string> afterLoad)
        {
            if (!string.IsNullOrEmpty(user.icon))
                afterLoad(user.icon);
        }
    }
}

/*
 * Platform data tagged as Facebook, holding user info, with its access token taken from the SDK.
 */
using Facebook.Unity;
using UnityEngine;

namespace Beldera.Gameserver.Facebook
{
    public class FacebookData : PlatformData
    {
        public FBUserInfo userInfo;
        public FacebookData()
        {
            platform = Platform.Facebook;
        }

        public override string accessToken
        {
            get
            {
                // Read fresh from the SDK on each get, not stored.
                return AccessToken.CurrentAccessToken.TokenString;
            }
        }
    }
}

/*
 * Shows a PlayFab player's picture on a UI image, trying the avatar URL first, then a Facebook
 * profile picture, then a default sprite with a per-player tint.
 */
using PlayFab.ClientModels;
using UnityEngine;
using Beldera.Gameserver.Facebook;
using UnityEngine.UI;

namespace Beldera.Gameserver.Model
{
    public static class PlayerProfileExtension
    {

        public static void LoadProfileImage(this PlayerProfileModel item, Image image)
        {
            // Black acts as a placeholder colour while a remote image loads.
            image.color = Color.black;

            if (!string.IsNullOrEmpty(item.AvatarUrl))
            {
                Connection.Instance.LoadImage(item.AvatarUrl, image);
            }
            else
            {
                var linkedPlatforms = item.LinkedAccounts;
                // A null LinkedAccounts list is treated as having no accounts.
                for (int i = 0; linkedPlatforms != null && i < linkedPlatforms.Count; i++)
                {
                    if (linkedPlatforms[i].Platform == LoginIdentityProvider.Facebook)
                    {
                        FacebookPlatformManager.GetProfileImageUrl(linkedPlatforms[i].PlatformUserId, (url) =>
                        {
                            Connection.Instance.LoadImage(url, image);
                        });
                        // Returns after the first Facebook account so the default sprite is not
                        // applied over the pending asynchronous load.
                        return;
                    }
                }

                image.sprite = SingletonScriptable<GameserverSettings>.Instance.defaultUserImage;
                image.color = GameserverSettings.GetUserColorByName(item.PlayerId);
            }
        }
    }
}

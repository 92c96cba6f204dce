/*
 * Records the player's star rating as an analytics event and as a persisted value, then hides the
 * popup. With at least askForReviewFrom stars it first asks whether to open the store page for the
 * current platform and logs whether the player agreed.
 */
using System.Collections.Generic;
using UnityEngine;
using Popup;
using Beldera.Common;
using Beldera.Persist;
using Confirmator;
using Beldera.Gameserver;


    public class RateWindow : MonoBehaviour {
        public int askForReviewFrom = 4;
        public string playstoreLink = "market://details?id=com.beldera.tetrun1";
        public string appstoreLink = "itms-apps://itunes.apple.com/app/idAPP_STORE_ID";

        public void Start() {
        }

        public void Rate(int starCount) {
            API.CustomEvent("user_rate", new Dictionary<string, object>() { { "reserved", starCount } });
            PersistData.Instance.Set("userRate", starCount, true, Source.UserChange, true);
            // With the default of 4, ratings of 4 and 5 get the store prompt, while 1 to 3 only
            // record the rating and close the window.
            if(starCount >= askForReviewFrom) {
                // Android targets get the Play Store name and link; every other target gets the
                // App Store ones.
                ConfirmationManager.instance.Confirm("Thank you for rate!", "Happy you like the game! Could you please rate it on {0}?|" + (ApplicationUtil.TargetPlatform == RuntimePlatform.Android ? "Play store" : "App Store"), "Not now", "Yes, I'll rate", () => {
                    Application.OpenURL(ApplicationUtil.TargetPlatform == RuntimePlatform.Android ? playstoreLink : appstoreLink);
                    API.CustomEvent("user_rate_publish", new Dictionary<string, object>() { { "reserved", starCount } });
                }, () => {
                    API.CustomEvent("user_rate_not_publish", new Dictionary<string, object>() { { "reserved", starCount } });
                });
            }
            PopupWindow.instance.Hide();
        }
    }

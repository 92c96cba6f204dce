/*
 * Collects the ids the server returns for uploaded screenshots so the next report can attach them
 * as one comma-joined string. Awake publishes the component through the static instance field,
 * which UIReportAdd checks for null before it reads and clears the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Beldera.Gameserver;
using System.Linq;

namespace Beldera.Gameserver.Debugger {
    public class ScreenhotManager : MonoBehaviour {
        public TMP_Text screenshotCount;
        public Button resetButton;
        public Button sendButton;

        List<string> ids = new List<string>();

        public static ScreenhotManager instance;

        //Make screenshot and save it's id given from the server
        public void MakeScreenshot() {
            // The send button stays disabled until the upload callback runs, so a report cannot go
            // out while a capture is pending; a failed upload returns an empty id, which is not
            // stored, but still re-enables the button.
            sendButton.interactable = false;
            Debugger.Instance.SendScreenShot(GameserverManager.LocalUser.name, (nextId) => {
                if(!string.IsNullOrEmpty(nextId)) {
                    ids.Add(nextId);
                    resetButton.interactable = true;
                }
                sendButton.interactable = true;
                if(screenshotCount != null)
                    screenshotCount.text = ids.Count.ToString();
            });
        }

        //Reset the screenshots
        public void ClearCache() {
            ids.Clear();
            resetButton.interactable = false;
            if(screenshotCount != null)
                screenshotCount.text = string.Empty;
        }

        //Get the list of screenshots
        public string GetScreenshots() {
            // Two ids give "a,b"; an empty list gives an empty string.
            return string.Join(",", ids.ToArray());
        }

        public void Awake() {
            instance = this;
        }
    }
}

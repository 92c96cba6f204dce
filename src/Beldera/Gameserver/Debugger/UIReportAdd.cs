/*
 * Form for a new report or, when subreport is set, a reply; Send hands the input to Debugger with
 * any collected screenshot ids, clears those ids and closes the popup a second later.
 */
using UnityEngine;
using Popup;
using TMPro;
using UnityEngine.UI;
using Beldera.Gameserver;
using Beldera.UI;
using Beldera.Common;

namespace Beldera.Gameserver.Debugger {
    public class UIReportAdd : MonoBehaviour {
        public int category;
        public int subreport;
        public TMP_InputField nameField;
        public TMP_InputField descritpionField;
        public Button btn;

        //Send report
        public void Send() {
            // && binds tighter than ||: a top-level report (subreport 0) needs a name, while a
            // reply needs a description and is sent with an empty name; otherwise the click does
            // nothing.
            if(!string.IsNullOrEmpty(nameField.text) && subreport == 0 || subreport != 0 && !string.IsNullOrEmpty(descritpionField.text)) {
                Debugger.Instance.SendReport(subreport == 0 ? nameField.text : string.Empty, descritpionField.text, GameserverManager.LocalUser.name, category, subreport, ScreenhotManager.instance != null ? ScreenhotManager.instance.GetScreenshots() : string.Empty);
                btn.interactable = false;
                if(ScreenhotManager.instance != null)
                    ScreenhotManager.instance.ClearCache();
                Invoke("Autoback", 1);
            }
        }

        //Back to the parent window
        public void Autoback() {
            PopupWindow.instance.Back();
        }
    }
}

/*
 * Shows one report: its decoded text, author, translated status in its colour, a button per
 * screenshot URL and the list of replies. Replies are themselves reports fetched with this
 * report's id as their parent, and they can be voted on like reports; voting reloads the whole
 * view a second later. ShowAdd opens the add form set up as a reply to this report.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Beldera.Gameserver;
using Beldera.UI;
using Popup;
using RestSharp.Contrib;

namespace Beldera.Gameserver.Debugger {
    public class UIReportDetail : MonoBehaviour {
        public TMP_Text description;
        public TMP_Text author;
        public TMP_Text status;
        public UIListViewer comments;
        public UIListViewer screenshots;
        public UIReportAdd addWindow;
        public ScreenshotViewer screenshotViewer;
        Report actual;
        public void ShowReport(Report report) {
            actual = report; //Let's remember, we will need it
            // The text arrives HTML-encoded; decoding turns entities such as &amp; back into
            // characters.
            description.SetText(HttpUtility.HtmlDecode(report.text));
            author.SetText(report.author);
            status.SetTranslatedText(report.status);
            status.color = report.GetStatusColor();

            //Add view buttons for the screenshots
            screenshots.Empty();
            // The post-increment labels the buttons img1, img2 and so on; a null screenshots array
            // gives no buttons.
            int i = 1;
            if(report.screenshots != null)
                foreach(string scr in report.screenshots) {
                    screenshots.Add("img"+i++, () => {
                        PopupWindow.instance.ShowPopup(screenshotViewer.gameObject, "Screenshot", true, (obj) => {
                            ScreenshotViewer detail = obj.GetComponent<ScreenshotViewer>();
                            detail.ShowScreenshot(scr);
                        });
                    });
                }

            Debugger.Instance.GetReports((result) => {
                comments.Empty();
                foreach(Report comment in result.reports) {
                    // The author is shown in bold through TextMesh Pro rich text, followed by the
                    // decoded reply text and the vote count.
                    comments.Add("<b>" + comment.author + ": </b>" + HttpUtility.HtmlDecode(comment.text), comment.votes.Length.ToString(), () => {
                        int voteStatus = comment.votes.Contains(GameserverManager.LocalUser.name) ? 0 : 1;
                        Debugger.Instance.VoteForReport(comment.id, GameserverManager.LocalUser.name, voteStatus);
                        Invoke("Reload", 1);
                    });
                }
                comments.AutoResize();
            }, report.id);
        }

        void Reload() {
            ShowReport(actual);
        }

        public void ShowAdd() {
            PopupWindow.instance.ShowPopup(addWindow.gameObject, "Add comment", true, (obj) => {
                UIReportAdd add = obj.GetComponent<UIReportAdd>();
                // A non-zero subreport makes UIReportAdd.Send post a reply, which needs a
                // description and sends an empty name, so the fixed "Reply to" text serves only as
                // a label.
                add.subreport = actual.id;
                add.nameField.text = "Reply to " + actual.name;
                add.nameField.interactable = false;
            });
        }
    }
}

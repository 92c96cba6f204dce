/*
 * Lists the top-level reports of one category, each row showing name, status, vote count and
 * status colour. Clicking a row opens the detail popup, and the row's second action toggles the
 * local user's vote. actual keeps the category for Reload and for the add popup, which copies it
 * into the new report.
 */
using System.Linq;
using UnityEngine;
using Beldera.UI;
using Popup;
using TMPro;
using UnityEngine.UI;
using Beldera.Gameserver;
using Beldera.Common;

namespace Beldera.Gameserver.Debugger {
    public class UIReportCategory : MonoBehaviour {
        public UIListViewer buglist;
        public UIReportDetail reportDetail;
        public UIReportAdd addWindow;

        int actual;
        public void ShowReports(int category) {
            actual = category;
            Debugger.Instance.GetReports((result) => {
                buglist.Empty();
                foreach(Report rep in result.reports) {
                    buglist.Add(rep.name, rep.status, rep.votes.Length.ToString(), rep.GetStatusColor(), () => {
                        PopupWindow.instance.ShowPopup(reportDetail.gameObject, rep.name, true, (obj) => {
                            UIReportDetail detail = obj.GetComponent<UIReportDetail>();
                            detail.ShowReport(rep);
                        });
                    }, () => {
                        // A user who has already voted sends 0, anyone else sends 1: if votes
                        // holds the local name, the vote is withdrawn.
                        int status = rep.votes.Contains(GameserverManager.LocalUser.name) ? 0 : 1;
                        Debugger.Instance.VoteForReport(rep.id, GameserverManager.LocalUser.name, status);
                        // VoteForReport takes no callback, so the list is simply reloaded after
                        // one second.
                        Invoke("Reload", 1);
                    });
                }
                buglist.AutoResize();
            }, 0, category);
        }
        void Reload() {
            ShowReports(actual);
        }

        public void ShowAdd() {
            PopupWindow.instance.ShowPopup(addWindow.gameObject, "Add report to {0}|" + PopupWindow.instance.headerText.text, true, (obj) => {
                UIReportAdd detail = obj.GetComponent<UIReportAdd>();
                detail.category = this.actual;
            });
        }
    }
}

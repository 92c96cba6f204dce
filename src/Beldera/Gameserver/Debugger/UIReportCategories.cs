/*
 * Fills the category list from the server each time the component is enabled; clicking a category
 * opens the category popup and loads that category's reports.
 */
using UnityEngine;
using Beldera.UI;
using Popup;
using TMPro;
using UnityEngine.UI;
using Beldera.Gameserver;
using Beldera.Common;

namespace Beldera.Gameserver.Debugger {
    public class UIReportCategories : MonoBehaviour {
        public UIListViewer categoriesList;
        public UIReportCategory categoryDetail;

        //Load categories and show detwail of a category on click
        public void OnEnable() {
            Debugger.Instance.GetCategories((result) => {
                // The list is emptied only once the reply arrives, so a failed fetch leaves the
                // previous entries in place.
                categoriesList.Empty();
                foreach(Category cat in result.categories) {
                    categoriesList.Add(cat.name, () => {
                        PopupWindow.instance.ShowPopup(categoryDetail.gameObject, cat.name, true, (obj) => {
                            UIReportCategory detail = obj.GetComponent<UIReportCategory>();
                            detail.ShowReports(cat.id);
                        });
                    });
                }
                categoriesList.AutoResize();
            });
        }
    }
}

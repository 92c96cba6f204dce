/*
 * A component whose two methods forward to the shared PersistData's Save: ForceSave passes true
 * and Save passes false.
 */
using UnityEngine;

namespace Beldera.Persist {
    public class PersistConnector : MonoBehaviour{
        public void ForceSave() {
            Singleton<PersistData, DontDestroyOnLoad>.Instance.Save(true);
        }
        public void Save() {
            Singleton<PersistData, DontDestroyOnLoad>.Instance.Save(false);
        }
    }
}

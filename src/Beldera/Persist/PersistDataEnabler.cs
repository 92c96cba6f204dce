/*
 * Shows or hides its own GameObject on enable or Resolve: it is active when the stored int under
 * key equals value, and the result is inverted when enableIfTrue is false.
 */
using UnityEngine;

namespace Beldera.Persist
{
    public class PersistDataEnabler : MonoBehaviour
    {
        public string key;
        public int value;
        public bool enableIfTrue = true;

        public void OnEnable()
        {
            Resolve();
        }

        public void Resolve()
        {
            gameObject.SetActive(PersistData.Instance.Get<int>(key) == value ? enableIfTrue : !enableIfTrue);
        }
    }
    
}

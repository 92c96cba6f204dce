/*
 * Inspector-configured dialog that passes its texts and UnityEvents to ConfirmationManager when
 * Show is called.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

namespace Confirmator
{
    public class Confirm : MonoBehaviour
    {

        public string header;
        public string text;
        public string cancelText;
        public string confirmText;

        public UnityEvent successCallback = new UnityEvent();
        public UnityEvent cancelCallback = new UnityEvent();

        public void Show()
        {
            // Cancel is passed as null when cancelCallback has no persistent, inspector-assigned
            // listeners. A null cancel makes the manager use the single OK layout.
            ConfirmationManager.instance.Confirm(
                header,
                text,
                cancelText,
                confirmText,
                () => { successCallback.Invoke(); },
                cancelCallback.GetPersistentEventCount() == 0 ? null : new System.Action(() => { cancelCallback.Invoke(); })
                );
        }

        public override string ToString()
        {
            return "Dialogue - " + header;
        }
    }
}

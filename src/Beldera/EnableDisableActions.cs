/*
 * Fires inspector-configured UnityEvents when the GameObject is enabled or disabled. They fire at
 * once when delay is effectively zero. Otherwise they are handed to Invoker.InvokeDelayed with
 * delay and time.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Beldera {
    public class EnableDisableActions : MonoBehaviour {
        public TimeType time;
        public float delay;
        public UnityEvent onEnable = new UnityEvent();
        public UnityEvent onDisable = new UnityEvent();

        public void OnEnable() {
            if (delay < 0.001f) {
                onEnable.Invoke();
            } else if (onEnable.GetPersistentEventCount() > 0){
                Invoker.InvokeDelayed(() => {
                    onEnable.Invoke();
                },delay,time);
            }
        }

        public void OnDisable() {
            if (delay < 0.001f) {
                onDisable.Invoke();
            } else if (onDisable.GetPersistentEventCount() > 0) {
                Invoker.InvokeDelayed(() => {
                    onDisable.Invoke();
                }, delay, time);
            }
        }
    }
}

/*
 * Logs each enable and disable of its object by name, and either event can pause the editor
 * through the two flags.
 */
using UnityEngine;

public class EnableDisableLogger : MonoBehaviour {
    public bool breakOnEnable, breakOnDisable;

    public void OnEnable() {
        Debug.LogFormat("object {0} enabled", name);
        if (breakOnEnable)
            Debug.Break();
    }

    public void OnDisable() {
        Debug.LogFormat("object {0} disabled", name);
        if (breakOnDisable)
            Debug.Break();
    }

}

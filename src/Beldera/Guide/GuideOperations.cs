/*
 * Entry points for UI events that forward a guide action to every GuideManager in the static
 * instances list, logging an error when none exist. Also defines the serializable GuideStep data
 * that each manager walks through: showing a step fires onShow, and performing it fires onEnd and
 * then simulates a click on an optional button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Guide {
    public class GuideOperations : MonoBehaviour
    {
        public void PerfowmActual()
        {
            if (GuideManager.instances.Count == 0)
            {
                Debug.LogError("GuideManager not found in scene.");
                return;
            }
            // Each manager handles the call on its own and does nothing if it has no current step.
            for (int i = 0; i < GuideManager.instances.Count; i++)
            {
                GuideManager.instances[i].PerformActual();
            }
        }

        public void PerformStep(string name)
        {
            if (GuideManager.instances.Count == 0)
            {
                Debug.LogError("GuideManager not found in scene.");
                return;
            }
            // Only managers whose current step carries this name advance.
            for (int i = 0; i < GuideManager.instances.Count; i++)
            {
                GuideManager.instances[i].PerformStep(name);
            }
        }
    }

    [System.Serializable]
    public class GuideStep
    {
        public string name;
        public GuideCondition waitFor;
        public UnityEngine.Events.UnityEvent onShow;
        public UnityEngine.Events.UnityEvent onEnd;
        public UnityEngine.Events.UnityEvent onCancel;
        public Button buttonToPerform;
        public bool canStartFrom;

        public void Show()
        {
            onShow.Invoke();
        }

        public void Perform()
        {
            // onEnd runs before the button click, so end handlers run before whatever the click
            // triggers.
            onEnd.Invoke();

            if (buttonToPerform != null)
            {
                buttonToPerform.onClick.Invoke();
            }
            
        }

        public override string ToString()
        {
            // A null name is shown as empty text.
            return name == null ? string.Empty : name;
        }
    }
}

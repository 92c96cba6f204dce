/*
 * Runs a linear tutorial over the steps array, with the current index persisted under guidePrefix
 * plus "step". Each frame, Update waits until the current step's condition passes, shows the step
 * and then disables itself. A later Perform call advances the index and re-enables it. Every live
 * manager sits in the static instances list so GuideOperations can forward calls to all of them. A
 * persist update from the server that puts the stored index at or past the end finishes the shown
 * step and marks the guide done.
 */
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Beldera.Guide {
    public class GuideManager : MonoBehaviour
    {
        /// <summary>
        /// Every manager registers here in Awake so GuideOperations can forward actions to all of
        /// them; OnDestroy removes it.
        /// </summary>
        public static readonly List<GuideManager> instances = new List<GuideManager>();

        public string guidePrefix = "guide_";
        public GuideStep[] steps;

        /// <summary>
        /// -1 means the index is not loaded yet. The Step getter reads the stored value the first
        /// time it is accessed.
        /// </summary>
        int step = -1;
        int Step
        {
            get
            {
                if (step == -1)
                {
                    step = PersistData.Instance.Get<int>(guidePrefix + "step");
                    // Walks back from the stored index to the nearest step marked canStartFrom,
                    // stopping at 0. For example, with stored 3, steps 3 and 2 not resumable and
                    // step 1 resumable, the result is 1. An index at or beyond steps.Length is
                    // kept, which means the guide is finished.
                    while (step < steps.Length && (step > 0 && !steps[step].canStartFrom))
                    {
                        step--;
                    }
                }

                return step;
            }
            set
            {
                step = value;
                // Writes straight through to persistent storage, so every advance survives a
                // restart.
                PersistData.Instance.Set(guidePrefix + "step", value);
            }
        }

        public enum State
        {
            WaitFor, Showed, End
        }

        State state;
        GuideStep actual;

        public void Awake()
        {
            instances.Add(this);

            // Reads Step only to force the load and the rewind before the first Update.
            int x = Step;

            PersistData.Instance.Subscribe(DisableIfLogged, guidePrefix + "step");
        }

        public void OnDestroy()
        {
            instances.Remove(this);
            PersistData.Unsubscribe(guidePrefix + "step", DisableIfLogged);
        }

        public void DisableIfLogged(Persist.Source source)
        {
            if (source == Persist.Source.Server)
            {
                // Reads the stored value, not the cached field, because the server update has just
                // changed it.
                if (PersistData.Instance.Get<int>(guidePrefix + "step") >= steps.Length)
                {
                    if (actual != null)
                    {
                        actual.onEnd.Invoke();
                        // Setting the index to steps.Length makes the next Update disable the
                        // component for good.
                        Step = steps.Length;
                    }
                }
            }
        }

        public void Update()
        {
            if (Step >= steps.Length)
            {
                enabled = false;
                return;
            }

            actual = steps[Step];

            switch (state)
            {
                case State.WaitFor:
                    // Only the WaitFor case is handled. A null waitFor shows the step at once.
                    // Because the component then stays disabled until a Perform call, onShow fires
                    // once per step.
                    if (actual.waitFor == null || actual.waitFor.Result())
                    {
                        actual.Show();
                        enabled = false;
                    }
                    break;
            }
        }

        public void PerformActual()
        {
            // -1 tells the overload to advance by one.
            PerformActual(-1);
        }

        public void PerfowmActualBackward()
        {
            // Clamped at 0: from step 3 this goes to 2, and from step 0 it stays at 0.
            PerformActual(Mathf.Max(Step - 1, 0));
        }

        public void PerformActual(int toStep)
        {
            state = State.WaitFor;

            // Nothing happens until Update has picked a current step.
            if (actual != null)
            {
                actual.Perform();
                if (toStep == -1)
                {
                    Step++;
                }
                else
                {
                    Step = toStep;
                }
                enabled = true;
            }
        }

        public void PerformStep(string name)
        {
            // Advances only when the named step is the current one. Calls naming any other step
            // are ignored.
            if (actual != null && actual.name.Equals(name))
            {
                state = State.WaitFor;

                actual.Perform();
                Step++;
                enabled = true;
            }
        }

        public void ResetGuide()
        {
            // The new index is persisted, so the next load starts from the first step.
            Step = 0;
        }

    }
}

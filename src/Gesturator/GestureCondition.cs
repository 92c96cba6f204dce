/*
 * A condition is the AND of its rules; result says whether passing it allows or removes the
 * gesture. Source and destination animator states are stored as Animator.StringToHash values, with
 * 0 meaning any state. The string properties translate them for the inspector. conditionResult,
 * called by Gesture.resolveIfAllowed, evaluates the rules and also leaves the destination step,
 * including the rule offset, in stepAfterStateWithOffset.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Beldera;
using Beldera.Terrain;
using Gesturator;
using UnityEngine;

namespace Gesturator
{

    [System.Serializable]
    public class GestureCondition {
        [Inspect("inspectRule")]

        [CreateDerived(true)]
        [UnityEngine.SerializeField]
        [Background(1f, 0.0f, 0.0f, 0.0f)]
        public Rule[] rules;

        /// <summary>
        /// Shown only on the base class, not on derived conditions.
        /// </summary>
        [Inspect("inspectIfNotDerived")]

        public bool result;
        /// <summary>
        /// Step, auto-run, destination state and alias are shown only for allowing conditions;
        /// Gesture copies them when this condition enables it.
        /// </summary>
        [Inspect("inspectToState")]
        public int stepAfterState;
        /// <summary>
        /// Included offset in destination step.
        /// </summary>
        [NonSerialized, HideInInspector]
        public int stepAfterStateWithOffset;
        [Inspect("inspectToState")]
        public bool autoRun;
        [HideInInspector]
        [UnityEngine.SerializeField]
        public int orderBy;
        [ReadOnly, HideInInspector]
        public int _fromState;
        [ReadOnly, HideInInspector]
        public int _toState;

        [Inspect("inspectToState")]
        public int alias;

        /// <summary>
        /// A hash the sniffer knows returns its name; otherwise 0 reads as "Any state" and any
        /// other hash as "Unknown state". Setting "Any state" stores 0.
        /// </summary>
        [Inspect(1)]
        [Restrict("getStates")]
        public string fromState
        {
            get
            {
                if (AnimatorStateSniffer.Instance.hash2name.ContainsKey(_fromState))
                {
                    return AnimatorStateSniffer.Instance.hash2name[_fromState];
                }
                if (_fromState == 0) return "Any state";
                return "Unknown state";
            }
            set
            {
                if (value.Equals("Any state"))
                {
                    _fromState = 0;
                }
                else
                {
                    _fromState = Animator.StringToHash(value);
                }
            }
        }


        /// <summary>
        /// The setter stores 0 for both "Any state" and "Unknown state", so picking either label in
        /// the inspector means any destination.
        /// </summary>
        [Inspect("inspectToState", 1)]
        [Restrict("getStates")]
        public string toState
        {
            get
            {
                if (_toState == 0) return "Any state";
                if (AnimatorStateSniffer.Instance.hash2name.ContainsKey(_toState))
                {
                    return AnimatorStateSniffer.Instance.hash2name[_toState];
                }
                return "Unknown state";
            }
            set
            {
                if (value.Equals("Any state") || value.Equals("Unknown state"))
                {
                    _toState = 0;
                }
                else
                {
                    _toState = Animator.StringToHash(value);
                }
            }
        }

        /// <summary>
        /// Built once and cached for the whole session, so states added to the sniffer later do not
        /// appear. Without a sniffer, the list is "Any state" plus a warning entry.
        /// </summary>
        private static String[] states;
        public System.Collections.IList getStates()
        {
            if (states == null)
            {
                List<string> statesList = new List<string>();
                statesList.Add("Any state");
                
                if (AnimatorStateSniffer.Exists)
                {
                    statesList.AddRange(AnimatorStateSniffer.Instance.stateNames);
                }
                else
                {
                    statesList.Add("! Missing AnimatorStateSniffer in scene to build select.");
                }

                states = statesList.ToArray();
            }

            return states;
        }

        private bool inspectIfNotDerived()
        {
            return this.GetType() == typeof(GestureCondition);
        }
        /// <summary>
        /// Derived conditions show the rules array only when it holds more than one rule.
        /// </summary>
        private bool inspectRule()
        {
            return this.GetType() == typeof(GestureCondition) || rules.Length > 1;
        }

        private bool inspectToState()
        {
            return result;
        }

        /// <summary>
        /// Rules are joined with " &amp;&amp; ", for example "Allow gesture if: distance &lt; 2
        /// &amp;&amp; realSpeed &gt; 1".
        /// </summary>
        public override string ToString()
        {
            if (rules == null)
            {
                return "Add at least 1 rule.";
            }
            string ret = string.Empty;
            for (int i = 0; i < rules.Length; i++)
            {
                if (i != 0)
                {
                    ret += " && ";
                }
                ret += this.rules[i];
            }
            return result ? ("Allow gesture if: " + ret) : ("Remove gesture if: " + ret);
        }

        /// <summary>
        /// Returns false for a null rules array and at the first failing rule; null entries are
        /// skipped, so an array of nulls passes. Each evaluated rule gets this condition as parent
        /// and stores lastResult.
        /// </summary>
        public bool conditionResult(GesturatorRoot context, CheckPosition checkPosition)
        {

            if (rules == null)
            {
                return false;
            }
            for (int i = 0; i < rules.Length; i++)
            {
                if (rules[i] == null)
                {
                    continue;
                }
                rules[i].setParet(this);
                bool ruleResult = rules[i].resolve(context, checkPosition);
                rules[i].lastResult = ruleResult;
                // Recomputed for every evaluated rule, so the last rule reached sets it:
                // stepAfterState 3 with a final rule offset of 2 gives 5.
                stepAfterStateWithOffset = stepAfterState + rules[i].offsetToDestinationStep;
                if (rules[i] != null && ruleResult == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

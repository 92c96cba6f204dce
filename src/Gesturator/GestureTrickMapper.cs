/*
 * Links the trick database to the gesture database and rebuilds that link whenever either database
 * reports an update. MapTricksToGestures gives each gesture its sorted trick list, builds the
 * purchasable-trick slot tables, re-resolves every gesture's availability and then refreshes the
 * purchased flag on auto terrain checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera;
using Beldera.JSONBase;
using UnityEngine;
using UnityEngine.Events;

namespace Gesturator
{
    public static class GestureTrickMapper
    {
        /// <summary>
        /// Per gesture code, one entry per purchasable trick: the trick id if owned, else -1.
        /// </summary>
        public static Dictionary<int, int[]> trickAllow = new Dictionary<int, int[]>();
        /// <summary>
        /// 1-based slot of each purchasable trick within its gesture's trickAllow array.
        /// </summary>
        public static Dictionary<int, int> slotForTrick = new Dictionary<int, int>();
        private static Database<Gesture> gestureDb = JSONBaseManager.getDatabase<Gesture>();
        private static Database<TrickInfo> trickInfoDb = JSONBaseManager.getDatabase<TrickInfo>();
        private static Dictionary<string, bool> allowByStates = new Dictionary<string, bool>();

        static GestureTrickMapper()
        {
            gestureDb.onUpdated.AddListener(() => { MapTricksToGestures(); });
            
            trickInfoDb.onUpdated.AddListener(() => { MapTricksToGestures(); });
        }

        /// <summary>
        /// A trick with similarTo set takes its ownership from the trick at that id. Entries are
        /// keyed by state name, and Dictionary.Add throws if two tricks share one.
        /// </summary>
        private static void updateAllowByStates()
        {
            allowByStates.Clear();
            foreach (var trickInfo in trickInfoDb.data)
            {
                var allow = trickInfo.Value.similarTo == -1 ? 
                    (trickInfo.Value.userData > 0 || trickInfo.Value.defaultAllowed) : 
                    (trickInfoDb.data[trickInfo.Value.similarTo].userData > 0 || trickInfoDb.data[trickInfo.Value.similarTo].defaultAllowed);
                allowByStates.Add(trickInfo.Value.stateName, allow);
            }
        }
        
        public static void UpdateConditionPurchase()
        {
            updateAllowByStates();
            foreach (var gesture in gestureDb.data)
            {
                foreach (var cond in gesture.Value.conditions)
                {
                    if (cond is AutoGestureCondition)
                    {
                        AutoTerrainCheck atc = ((AutoGestureCondition) cond).terrainCheck;
                        // A transition "A -> B" splits into A and B. The destination B decides
                        // purchase; destinations with no trick are treated as purchased.
                        var transitionStates = atc.fromTransition.Split(new string[]{" -> "}, StringSplitOptions.None);
                        
                        if (allowByStates.ContainsKey(transitionStates[1]))
                        {
                            atc.purchased = allowByStates[transitionStates[1]];
                        }
                        else
                        {
                            atc.purchased = true;
                        }
                    }
                }
            }

        }

        public static void MapTricksToGestures()
        {
            Dictionary<int, List<TrickInfo>> gestureToTricks = new Dictionary<int, List<TrickInfo>>();
            foreach (var gesture in gestureDb.data)
            {
                // An existing list is reused and cleared rather than replaced, so references to a
                // gesture's list stay valid. Gesture codes must be unique, because Add throws on a
                // duplicate.
                var tricksCollection = gesture.Value.hasTricks() ? gesture.Value.tricks : new List<TrickInfo>();
                tricksCollection.Clear();
                gestureToTricks.Add(gesture.Value.gesture, tricksCollection);
            }

            foreach (var it in trickInfoDb.data)
            {
                if (gestureToTricks.ContainsKey(it.Value.gesture))
                {
                    gestureToTricks[it.Value.gesture].Add(it.Value);
                }
            }


            trickAllow.Clear();
            slotForTrick.Clear();
            foreach (var gesture in gestureDb.data)
            {
                // Sort relies on TrickInfo's own ordering.
                gestureToTricks[gesture.Value.gesture].Sort();
                gesture.Value.tricks = gestureToTricks[gesture.Value.gesture];
                List<int> tricks = new List<int>();
                foreach (var it in gestureToTricks[gesture.Value.gesture])
                {
                    // Only tricks that are neither default nor aliases get slots. Owned id 7 then
                    // unowned id 9 give trickAllow [7, -1] and slots 7→1, 9→2.
                    if (!it.defaultAllowed && it.similarTo == -1)
                    {
                        tricks.Add(it.userData > 0 || it.defaultAllowed ? it.id : -1);
                        slotForTrick.Add(it.id, tricks.Count);
                    }
                }

                trickAllow.Add(gesture.Value.gesture, tricks.ToArray());
                gesture.Value.resolveAvailability();
            }

            UpdateConditionPurchase();
        }
    }
}

/*
 * Challenge type for performing a fixed named trick userData plus one times, each started from the
 * highest point of the predicted terrain as TrickOnTopChecker judges it. The reward grows by
 * rewardByCount for each level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Beldera.JSONBase;
using AdvancedInspector;

namespace Beldera.Challenges
{
	[Serializable]
	public class TrickOnTopChallegne : Type
	{
        public string trickName;
       
        public int rewardByCount;

        public override int GetReward()
        {
            return reward + rewardByCount * Parent.userData;
        }

        public override string GetName()
        {
            if (Parent == null) return "wait for connect";
            return this.name + "|" + (Parent.userData + 1);
        }

        /// <summary>
        /// The preview shows the configured trick directly, unlike types that pick their trick at
        /// runtime.
        /// </summary>
        public override string GetTrickPreviewName()
        {
            return trickName;
        }

        /// <summary>
        /// Doable only if a TrickInfo with exactly this name is unlocked through userData or
        /// allowed by default.
        /// </summary>
        public override bool CanBeDone()
        {
            Database<TrickInfo> db = JSONBaseManager.getDatabase<TrickInfo>();
            foreach (KeyValuePair<int, TrickInfo> d in db.data)
            {
                if (d.Value.name.Equals(trickName))
                {
                    if (d.Value.userData > 0 || d.Value.defaultAllowed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}

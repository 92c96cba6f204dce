/*
 * Challenge type for performing one named trick that ends during a near miss. The reward is flat,
 * and the displayed target is always one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Beldera.JSONBase;

namespace Beldera.Challenges
{
	[Serializable]
	public class NearTrickChallenge : Type
	{
        public string trickName;
        public int rewardByCount;

        public override int GetReward()
        {
            return reward;
        }

        public override string GetName()
        {
            if (Parent == null) return "wait for connect";
            // NearTrickChecker always needs a single trick.
            return this.name + "|" + 1;
        }

        /// <summary>
        /// Doable only if some TrickInfo with exactly this name, compared ordinally and
        /// case-sensitively, has userData above zero or is allowed by default.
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

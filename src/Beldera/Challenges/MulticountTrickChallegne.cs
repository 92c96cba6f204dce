/*
 * Challenge type that asks for a trick to be scored a set number of times in one "Nx trick" score.
 * The trick is chosen at runtime through the TypeWithSpecialSelect base, which calls PickCustom.
 * GetCheckName builds the "<count>x <trick>" string that MulticountTrickChecker compares against
 * scored names. GetCheckCount derives the count from the parent's userData. PickCustom and
 * CanBeDone scan the TrickInfo database with the same filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Beldera.JSONBase;
using AdvancedInspector;


namespace Beldera.Challenges
{
	[Serializable]
	public class MulticountTrickChallegne : TypeWithSpecialSelect
	{
		public int rewardByCount;
        public int countStart = 3;
        public float countMultiplier = 0.2f;

        public override string GetName()
        {
            if (Parent == null) return "wait for connect";

            return this.name + "|" + GetCheckName();
        }

        /// <summary>
        /// A positive count overrides the computed one. Zero or a negative value, including the
        /// default -1, falls back to GetCheckCount.
        /// </summary>
        public string GetCheckName(int count = -1)
        {
            if (count <= 0)
            {
                return GetCheckCount() + "x " + GetSpecial();
            }
            else
            {
                return count + "x " + GetSpecial();
            }

            
        }

        public override string GetTrickPreviewName()
        {
            return GetSpecial();
        }

        public int GetCheckCount()
        {
            // The cast truncates: userData 7 with multiplier 0.2 gives (int)1.4 = 1, plus
            // countStart 3 = 4.
            return (int)(Parent.userData * countMultiplier) + countStart;
        }

        public override int GetReward()
        {
            return reward + rewardByCount * Parent.userData;
        }

        [Inspect]
        protected override string PickCustom()
        {
            Database<TrickInfo> db = JSONBaseManager.getDatabase<TrickInfo>();
            TrickInfo trick = null;
            foreach (KeyValuePair<int, TrickInfo> d in db.data)
            {
                // A candidate must have userData above zero, be multi-countable, have similarTo -1
                // and not be default-allowed. The lowest userData wins, and on a tie the first
                // entry iterated is kept because the comparison is strict.
                if (d.Value.userData > 0 && d.Value.multiCountable && d.Value.similarTo == -1 && !d.Value.defaultAllowed)
                {
                    if (trick == null || d.Value.userData < trick.userData)
                    {
                        trick = d.Value;
                    }
                }
            }
            if (trick == null) return "missing trick";
            return trick.name;
        }

        public override bool CanBeDone()
        {
            Database<TrickInfo> db = JSONBaseManager.getDatabase<TrickInfo>();
            foreach (KeyValuePair<int, TrickInfo> d in db.data)
            {
                // This is the same conjunction as PickCustom, so it returns true exactly when
                // PickCustom would find a trick.
                if (d.Value.userData > 0 && d.Value.multiCountable && !d.Value.defaultAllowed && d.Value.similarTo == -1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

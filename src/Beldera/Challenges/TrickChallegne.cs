using System;
using System.Collections.Generic;
using Beldera.JSONBase;

namespace Beldera.Challenges
{
    /// <summary>
    /// Do a trick GetCount() times; the trick is picked at random among the bought ones.
    /// </summary>
    [Serializable]
    public class TrickChallegne : TypeWithSpecialSelect
    {
        public int rewardByCount;
        public int countStart = 3;
        public float countMultiplier = 0.5f;

        public override string GetName()
        {
            if (Parent == null) return "wait for connect";
            return this.name + "|" + GetCount() + "," + GetSpecial();
        }

        public override string GetTrickPreviewName()
        {
            return GetSpecial();
        }

        public int GetCount()
        {
            return (int)(Parent.userData * countMultiplier) + countStart;
        }

        public override int GetReward()
        {
            return reward + rewardByCount * Parent.userData;
        }

        /// <summary>
        /// A bought trick of the tree (not a default one, nor a variant of another); null when none is bought, which
        /// makes GetSpecial draw another challenge.
        /// </summary>
        protected override string PickCustom()
        {
            List<string> bought = new List<string>();
            foreach (TrickInfo trick in JSONBaseManager.getDatabase<TrickInfo>().data.Values)
            {
                if (trick.userData > 0 && trick.similarTo == -1 && !trick.defaultAllowed)
                    bought.Add(trick.name);
            }
            return bought.Count == 0 ? null : bought[UnityEngine.Random.Range(0, bought.Count)];
        }
    }
}

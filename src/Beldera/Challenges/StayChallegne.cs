/*
 * Challenge type for holding still for a time that grows by timeMultiplier for each parent
 * userData level above countStart.
 */
using System;
using UnityEngine;


namespace Beldera.Challenges
{
	[Serializable]
	public class StayChallegne : Type
	{
		public int rewardByCount;
        public int countStart = 10;
        public int timeMultiplier = 10;

        public override string GetName()
        {
            if (Parent == null) return "wait for connect";
            // With the defaults, userData 3 shows name|40.
            return this.name + "|" + (Parent.userData * timeMultiplier + countStart);
        }

        public override int GetReward()
        {
            return reward + rewardByCount * Parent.userData;
        }

    }
}

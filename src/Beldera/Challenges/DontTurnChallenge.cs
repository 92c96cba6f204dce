/*
 * Challenge type whose reward grows by rewardByCount for each parent userData level, and whose
 * target is userData plus one.
 */
using System;
using UnityEngine;


namespace Beldera.Challenges
{
	[Serializable]
	public class DontTurnChallenge : Type
	{
		public int rewardByCount;
        public override int GetReward()
        {
            return reward + rewardByCount * Parent.userData;
        }
        public override string GetName()
        {
            if (Parent == null) return "wait for connect";
            // The target is one-based, so userData 0 shows name|1.
            return this.name + "|" + (Parent.userData + 1);
        }
    }
}

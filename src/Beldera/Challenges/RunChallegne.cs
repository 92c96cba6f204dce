/*
 * Challenge type for running a distance of userData times lengthMultiplier plus countStart, with
 * the reward rising for each userData level.
 */
using System;
using UnityEngine;

namespace Beldera.Challenges
{
    [Serializable]
    public class RunChallegne : Type
    {
        public int rewardByCount;
        public int countStart = 100;
        public int lengthMultiplier = 100;

        public override string GetName()
        {
            if (Parent == null) return "wait for connect";
            // With the defaults, userData 2 shows name|300.
            return this.name + "|" + (Parent.userData*lengthMultiplier + countStart);
        }

        public override int GetReward()
        {
            return reward + rewardByCount * Parent.userData;
        }
    }
}

/*
 * Challenge type whose label and reward both grow linearly with the parent's userData.
 */
using System;
using UnityEngine;

namespace Beldera.Challenges
{
    [Serializable]
    public class ComboChallenge : Type
    {

        public int rewardByCount;
        public int countStart = 10;



        public override string GetName()
        {
            if (Parent == null) return "wait for connect";
            // The label is the name, a bar, then the target: userData 2 with countStart 10 reads
            // name|12.
            return this.name + "|" + (Parent.userData + countStart);
        }

        public override int GetReward()
        {
            return reward + rewardByCount * Parent.userData;
        }
    }
}

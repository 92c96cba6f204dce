/*
 * Serializable record of a challenge's name and its integer reward.
 */
using UnityEngine;

namespace Beldera.Challenges
{
    [System.Serializable]
    public class AchievedChallenge
    {
        public string name;
        public int reward;
    }    
}

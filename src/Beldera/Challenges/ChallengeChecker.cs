/*
 * Base class for challenge checkers: on Start each one adds itself to
 * ChallengeManager.instance.checkers, if that manager exists, and then disables itself until a
 * subclass's Check is given a challenge.
 */
using UnityEngine;

using Beldera.Money;

namespace Beldera.Challenges
{
    public abstract class ChallengeChecker : MonoBehaviour
    {
        public void Start()
        {
            if (ChallengeManager.instance != null)
                ChallengeManager.instance.checkers.Add(this);

            enabled = false;
        }

        public abstract void Check(Challenge challenge);
    }
}

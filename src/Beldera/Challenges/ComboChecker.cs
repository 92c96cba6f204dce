/*
 * Watches the player's trick combo once Check receives a combo challenge, and confirms that
 * challenge with the manager when the combo count reaches its target. Check caches the
 * TrickManager found on the level's Mc object and computes the target. While the component is
 * enabled, Update reports the fraction reached to the challenge visualiser every frame.
 */
using UnityEngine;

using Beldera.Money;

namespace Beldera.Challenges
{  
    public class ComboChecker : ChallengeChecker
    {
        TrickManager trickManager;
        private ComboChallenge comboChallenge;
        private Challenge currentChallenge;

        private int comboLimit;

       public override void Check(Challenge challenge)
        {
            currentChallenge = challenge;
            this.comboChallenge = challenge.Type as ComboChallenge;
            
            if (comboChallenge == null)
            {
                enabled = false;
                return;
            }

            if (trickManager == null)
                trickManager = Singleton<Level, DestroyOnLoad>.Instance.Mc.GetComponent<TrickManager>();

            if (trickManager == null)
            {
                Debug.LogError("Missing trick manager on player object.");
                return;
            }

            enabled = true;

            // The target is the challenge's userData plus the combo type's countStart, e.g.
            // userData 2 and countStart 3 give a limit of 5.
            comboLimit = challenge.userData + this.comboChallenge.countStart;
        }

        public void Update()
        {
            if (comboChallenge == null)
            {
                enabled = false;
                return;
            }

            // The count is read into a float, so the progress division below is fractional: a
            // combo of 2 against a limit of 5 reports 0.4.
            float currentCombo = trickManager.comboCount;

            Singleton<UIChallengeVisualiser, DontDestroyOnLoad>.Instance.ChangeProgress(currentCombo / comboLimit);

            if (currentCombo >= comboLimit)
            {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);

                // Clearing the state and disabling stops the same challenge from being confirmed
                // again on later frames.
                currentChallenge = null;
                comboChallenge = null;
                enabled = false;
            }
        }
    }
}

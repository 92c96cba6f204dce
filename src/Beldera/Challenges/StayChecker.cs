/*
 * Confirms a StayChallegne once the player's real speed stays below realSpeedLimit for timeToStay
 * seconds without a break. Check derives the duration from the challenge's userData with the same
 * formula StayChallegne.GetName uses, and resets the timer. Update times the still period, reports
 * progress and disables the component when done.
 */
using UnityEngine;

namespace Beldera.Challenges
{
    public class StayChecker : ChallengeChecker
    {
        private MotionControl mc;
        private UIChallengeVisualiser visualiser;
        private StayChallegne challenge;
        private Challenge currentChallenge;
        public float stayTime;
        public float realSpeedLimit = 0.5f;
        private int timeToStay;


        public override void Check(Challenge chal)
        {
            currentChallenge = chal;
            challenge = chal.Type as StayChallegne;
            if (challenge == null)
            {
                enabled = false;
                return;
            }
            if (mc == null) mc = Singleton<Level, DestroyOnLoad>.Instance.Mc;
            visualiser = Singleton<UIChallengeVisualiser>.Instance;
            if (mc == null)
            {
                Debug.LogError("Missing motion control on player object.");
                return;
            }
            stayTime = 0;
            enabled = true;

            timeToStay = chal.userData * challenge.timeMultiplier + challenge.countStart;
        }

        public void Update()
        {
            if (challenge == null)
            {
                enabled = false;
                return;
            }
            // Any frame at or above the limit restarts the timer from zero, so the still period
            // must be continuous. Time.deltaTime makes the timer follow the game's time scale.
            if (mc.realSpeed < realSpeedLimit)
            {
                stayTime += Time.deltaTime;
            }
            else
            {
                stayTime = 0;
            }
            // With timeToStay 40 and 10 seconds still, progress is 0.25.
            visualiser.ChangeProgress(stayTime / timeToStay);
            if (stayTime >= timeToStay)
            {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;
            }
        }
    }
}

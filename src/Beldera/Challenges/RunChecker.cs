/*
 * Adds up forward ground movement each frame and confirms a RunChallegne once the total reaches
 * the distance its GetName displays. Check computes that target from the challenge's userData and
 * resets the total. Update adds to the total, feeds the progress bar and disables the component on
 * completion.
 */
using UnityEngine;

namespace Beldera.Challenges
{
    public class RunChecker : ChallengeChecker
    {
        private MotionControl mc;
        private RunChallegne challenge;
        private UIChallengeVisualiser visualiser;
        private Challenge currentChallenge;
        public float length;
        private int runLength;


        public override void Check(Challenge chal)
        {
            currentChallenge = chal;
            challenge = chal.Type as RunChallegne;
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
            length = 0;
            enabled = true;
            // This is the same formula as RunChallegne.GetName, so the checked distance matches
            // the shown one.
            runLength = chal.userData * challenge.lengthMultiplier + challenge.countStart;


        }

        public void Update()
        {
            if (challenge == null)
            {
                enabled = false;
                return;
            }
            // Only frames within 0.02 of the ground with forward motion add their local forward
            // movement. Airborne or backward frames neither add to nor reset the total.
            if (mc.distanceToGround < 0.02f && mc.localMove.z > 0)
            {
                length += mc.localMove.z;
            }
            // The integer runLength is promoted to float, so 150 of 300 shows 0.5.
            visualiser.ChangeProgress(length / runLength);
            if (length >= runLength)
            {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;
            }
        }
    }
}

/*
 * Counts full circles the player runs without reversing direction, for a don't-turn challenge
 * handed over by Check. While the component is enabled it is subscribed to PlayerPosChanged. Each
 * event compares the MotionControl's direction and corrected step with the step expected next,
 * counts the steps taken, and turns each lap back onto the start step into a circle. Progress goes
 * to the challenge visualiser. Reaching userData + 1 circles confirms the challenge and disables
 * the checker, which also drops the subscription.
 */
using UnityEngine;

using Beldera.Money;

namespace Beldera.Challenges
{
    public class DontTurnChecker : ChallengeChecker
    {
        private MotionControl mc;
        private DontTurnChallenge challenge;
        private Challenge currentChallenge;
        private UIChallengeVisualiser visualiser;

        private MotionControl.Direction lastDirection;
        private int startPos;

        public int circlesCount = 0;
        private int stepCounter;
        private int expectedNext;

        /// <summary>
        /// The subscription follows the enabled state: enabling in Check subscribes, and any
        /// disable unsubscribes.
        /// </summary>
        public void OnEnable()
        {
            Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<PlayerPosChanged>(CheckDirection);
        }

        public void OnDisable()
        {
            LevelOperations.Unsubscribe<PlayerPosChanged>(CheckDirection);
        }

        private void CheckDirection(PlayerPosChanged data)
        {
            if (!enabled)
                return;

            // Without a motion control or a challenge, the checker turns itself off and stops
            // listening.
            if (mc == null || currentChallenge == null)
            {
                enabled = false;
                LevelOperations.Unsubscribe<PlayerPosChanged>(CheckDirection);

                return;
            }


            // In the same direction, only a move onto the expected neighbouring step counts, so
            // repeated events on one step add nothing.
            if (mc.direction == lastDirection)
            {
                // did all the steps => +1 on circle

                if (expectedNext == mc.stepCorrected)
                {
                    // The direction's int value is added as a step offset, and the sum is reduced
                    // with CaMath.mod by the level's circleSteps.
                    expectedNext = CaMath.mod(expectedNext + (int)mc.direction, Singleton<Level, DestroyOnLoad>.Instance.circleSteps);

                    // A circle counts only on landing back on startPos, and only once per lap:
                    // with 8 circle steps the 8th counted step gives (7 + 1) / 8 = 1 > 0, so
                    // circlesCount becomes 1.
                    if (mc.stepCorrected == startPos && (stepCounter + 1) / Singleton<Level, DestroyOnLoad>.Instance.circleSteps > circlesCount)
                        circlesCount++;

                    stepCounter ++;
                }                    
            }
            else
            {
                // new direction => reset
                lastDirection = mc.direction;

                // A change of direction restarts counting from the current step.
                startPos = mc.stepCorrected;

                circlesCount = 0;
                stepCounter = 0;
                expectedNext = CaMath.mod(startPos + (int)mc.direction, Singleton<Level, DestroyOnLoad>.Instance.circleSteps);
            }
            
            // Progress is the counted steps over the steps needed for userData + 1 circles, e.g. 4
            // steps with userData 1 and 8 circle steps give 4 / 16 = 0.25.
            float progress = (float)stepCounter / ((currentChallenge.userData + 1) * Singleton<Level, DestroyOnLoad>.Instance.circleSteps);

            visualiser.ChangeProgress(progress);                     

            // userData 0 therefore asks for one full circle.
            if(circlesCount >= currentChallenge.userData + 1)
            {
                visualiser.ChangeProgress(1f);
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);

                currentChallenge = null;
                challenge = null;
                enabled = false;
            }
        }

        public override void Check(Challenge chal)
        {
            currentChallenge = chal;
            challenge = chal.Type as DontTurnChallenge;
            
            if (challenge == null)
            {
                enabled = false;
                // OnDisable is called directly so the event subscription is removed even if the
                // component was already disabled.
                OnDisable();
                return;
            }

            if (mc == null)
                mc = Singleton<Level, DestroyOnLoad>.Instance.Mc;

            visualiser = Singleton<UIChallengeVisualiser, DontDestroyOnLoad>.Instance;

            if (mc == null)
            {
                Debug.LogError("Missing motion control on player object.");
                return;
            }

            circlesCount = 0;
            stepCounter = 0;
            startPos = mc.stepCorrected;

            enabled = true;
        }

        /// <summary>
        /// Counting happens in CheckDirection; Update only switches the component off once no
        /// don't-turn challenge is held.
        /// </summary>
        public void Update()
        {
            if (challenge == null)
            {
                enabled = false;
                return;
            }
        }      
    }
}

/*
 * Pauses terrain generation for a countdown of the bonus's buy increment and turns generation back
 * on when the countdown ends.
 */
using UnityEngine;

namespace Bonusator
{
    public class FallingPauseHandler : BonusHandler
    {

        public GuiCountdown countdown;

        void Start()
        {
            countdown = FindObjectOfType<GuiCountdown>();
        }

        public override void action(Bonus info, bool consume = true)
        {
            this.info = info;
            Level.Instance.terrain.generate = false;
            countdown.startCountdown(info.getBuyIncrement(), "FALLING PAUSED", end);
            // Spends the same amount as the countdown length, not 1.
            if (consume)
                this.consume(info.getBuyIncrement());
        }

        public void end()
        {
            Level.Instance.terrain.generate = true;
        }
    }
}

/*
 * Base class for bonus effects. A subclass's action stores the Bonus in info and may call consume,
 * which lowers the stored count and refreshes the button counts. The spawner calls CanBeSpawned to
 * filter candidates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bonusator
{
    public abstract class BonusHandler : MonoBehaviour
    {
        /// <summary>
        /// consume reads this, so each action must assign it before consuming.
        /// </summary>
        protected Bonus info;
        protected BonusButtonConnector connector;
        public Graphic[] graphicsToShow;

        public void showGraphics()
        {
            foreach (Graphic graphic in graphicsToShow)
            {
                graphic.gameObject.SetActive(true);
            }
        }

        public void hideGraphics()
        {
            foreach (Graphic graphic in graphicsToShow)
            {
                graphic.gameObject.SetActive(false);
            }
        }

        public abstract void action(Bonus info, bool consume = true);

        private void Awake()
        {
            // Looked up on wake; subclasses that declare their own Awake hide this one, so consume
            // looks it up again when it is missing.
            connector = FindObjectOfType<BonusButtonConnector>();
        }

        protected void consume(int amount)
        {
            info.consume(amount);
            if (connector == null)
                connector = FindObjectOfType<BonusButtonConnector>();
            // Refreshes the displayed counts after the stored count has dropped, so buttons match
            // the store.
            connector.updateCounts();
        }

        public virtual bool CanBeSpawned()
        {
            return true;
        }
    }
}

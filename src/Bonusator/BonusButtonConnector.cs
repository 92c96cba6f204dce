/*
 * Binds the first three BonusButtons to the bonuses with ids 17, 19 and 21, in that order, from
 * the BonusManager found in the scene. Each click runs its bonus's action. updateCounts refreshes
 * the labels from each bonus's getCount.
 */
using UnityEngine;

namespace Bonusator
{
    public class BonusButtonConnector : MonoBehaviour
    {
        public BonusButton[] buttons;
        public Bonus[] bonuses;
        public BonusManager bm;

        // Use this for initialization
        void Start()
        {
            bm = FindObjectOfType<BonusManager>();
            initButtons();
        }

        public void initButtons()
        {
            int i = 0;
            // The button order maps onto these ids: buttons[0] gets 17, buttons[1] gets 19 and
            // buttons[2] gets 21. Any extra buttons are left unbound.
            int[] ids = new int[3] { 17, 19, 21 };
            bonuses = new Bonus[ids.Length];
            foreach (BonusButton b in buttons)
            {
                if (i < ids.Length)
                {
                    bonuses[i] = bm.getBonusById(ids[i]);
                    // Copying the bonus into a local makes each lambda capture its own bonus
                    // rather than the shared array.
                    var bonus = bonuses[i];
                    b.button.onClick.AddListener(
                        () =>
                        {
                            bonus.action();
                        }
                     );
                    b.setIcon(bonuses[i].icon);
                    b.setCount(bonuses[i].getCount());
                }
                else
                {
                    break;
                }
                i++;
            }
        }
        public void updateCounts()
        {
            // The loop runs over bonuses, so it relies on initButtons having filled the array
            // first.
            for (int i = 0; i < bonuses.Length; i++)
            {
                buttons[i].setCount(bonuses[i].getCount());
            }
        }
    }
}

/*
 * Shows one bonus as an icon and a count label. A count of zero or less disables the button and
 * draws the icon at half opacity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bonusator
{
    public class BonusButton : MonoBehaviour
    {
        public Image icon;
        public Text count;
        private Button _button;
        public Button button
        {
            // The Button is found among the children on first use and cached. It can also be
            // assigned directly.
            get { return _button != null ? _button : _button = this.GetComponentInChildren<Button>(); }
            set { _button = value; }
        }
        
        public void setIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        public void setCount(int amount)
        {
            if (amount > 0)
            {
                count.text = amount + "<size=30>X</size>";
                button.interactable = true;
                Color temp = icon.color;
                temp.a = 1;
                icon.color = temp;
            }else
            {
                // Negative amounts are shown as "0" as well.
                count.text = "0<size=30>X</size>";
                button.interactable = false;
                Color temp = icon.color;
                temp.a = 0.5f;
                icon.color = temp;
            }
        }
    }
}

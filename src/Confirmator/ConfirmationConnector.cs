/*
 * Button hooks that forward confirm or cancel taps to ConfirmationManager, and do nothing when
 * there is no manager or no active dialog.
 */
using UnityEngine;

namespace Confirmator
{
    public class ConfirmationConnector : MonoBehaviour
    {

        public void Confirm()
        {
            if (ConfirmationManager.instance != null && ConfirmationManager.instance.isActive)
            {
                ConfirmationManager.instance.confirmHitted();
            }
        }

        public void Cancel()
        {
            if (ConfirmationManager.instance != null && ConfirmationManager.instance.isActive)
            {
                ConfirmationManager.instance.cancelHitted();
            }
        }

    }
}

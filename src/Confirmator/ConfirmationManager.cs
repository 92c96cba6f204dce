/*
 * Singleton that shows one confirmation dialog at a time and queues the rest. Confirm shows a
 * request at once when idle, or enqueues it. showConfirm fills in the texts, stores the callbacks
 * and sets the target opacity and scale, and Update eases the overlay and window toward those
 * targets. A button tap sets the hide targets and runs a callback. When the overlay has faded,
 * animateWindow clears isActive and shows the next queued dialog. Start must create the queue
 * before the first Confirm call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


namespace Confirmator
{
    public class ConfirmationManager : MonoBehaviour
    {

        //Overlay settings
        public CanvasGroup overlay;
        /// <summary>
        /// Target overlay alpha: 1 while a dialog shows, 0 while it hides.
        /// </summary>
        private float overlayOpacity;
        //Confirm window settings
        public RectTransform window;
        public TMP_Text header;
        public TMP_Text text;
        public TMP_Text cancelText;
        public TMP_Text confirmText;
        public TMP_Text okText;
        public RectTransform cofirm;
        public RectTransform ok;
        public RectTransform cancel;
        //variables for animations
        private Vector3 windowScale = Vector3.zero;
        public float animationSpeed;
        //Queue of confirm windows
        protected Queue<Confirmation> que;
        /// <summary>
        /// Set from showConfirm until the fade-out ends. Update animates only while it is set, and
        /// the connector forwards taps only while it is set.
        /// </summary>
        public bool isActive;
        //Actions with button hits
        protected System.Action successAction;
        protected System.Action cancelAction;

        //Singleton
        public static ConfirmationManager instance;

        public void OnEnable()
        {
            // The most recently enabled manager becomes the instance.
            instance = this;
        }

        public void Start()
        {
            que = new Queue<Confirmation>();
            // A full step snaps alpha to 0 and scale to zero, so the first animateWindow pass
            // hides the overlay and leaves isActive false.
            animateWindow(1f);
        }

        private void Update()
        {
            if (isActive)
            {
                animateWindow(Time.unscaledDeltaTime * animationSpeed);
            }
        }

        protected void animateWindow(float speed)
        {
            // The overlay object is reactivated only while the target is full opacity.
            if (overlayOpacity >= 1)
            {
                overlay.gameObject.SetActive(true);
            }
            overlay.alpha = Mathf.Lerp(overlay.alpha, overlayOpacity, speed);
            window.localScale = Vector3.Lerp(window.localScale, windowScale, speed);

            // Lerp only approaches zero, so the fade counts as finished below 0.05. With a step of
            // 0.1, alpha goes 1, 0.9, 0.81 and so on. Queued dialogs therefore appear only after
            // the previous one has faded.
            if (overlay.alpha < 0.05f && overlayOpacity == 0)
            {
                overlay.gameObject.SetActive(false);
                isActive = false;
                if (que.Count != 0)
                {
                    showConfirm(que.Dequeue());
                }
            }
        }
        //Simple confirm for 2 buttons
        public void Confirm(string header, string text, string cancelText, string confirmText, System.Action successCallback, System.Action cancelCallback)
        {
            this.Confirm(new Confirmation()
            {
                header = header,
                text = text,
                cancelText = cancelText,
                confirmText = confirmText,
                successCallback = successCallback,
                cancelCallback = cancelCallback
            });
        }
        //Simple confirm for 1 buttons
        public void Info(string header, string text, string buttonText, System.Action buttonCallback = null)
        {
            // A null cancel callback selects the single OK layout, and buttonText labels that
            // button through confirmText.
            this.Confirm(new Confirmation()
            {
                header = header,
                text = text,
                cancelText = string.Empty,
                confirmText = buttonText,
                successCallback = buttonCallback,
                cancelCallback = null
            });
        }
        //Add to que
        public void Confirm(Confirmation c)
        {
            // While a dialog is visible or still fading out, new requests wait in first-in,
            // first-out order.
            if (!isActive)
            {
                showConfirm(c);
            }
            else
            {
                que.Enqueue(c);
            }
        }
        //Setup confirm
        protected void showConfirm(Confirmation c)
        {
            header.SetTranslatedText(c.header);
            text.SetTranslatedText(c.text);
            confirmText.SetTranslatedText(c.confirmText);
            cancelText.SetTranslatedText(c.cancelText);
            // The OK button reuses the confirm label.
            okText.SetTranslatedText(c.confirmText);

            successAction = c.successCallback;
            cancelAction = c.cancelCallback;

            // The layout depends only on cancelCallback: with it, cancel and confirm show; without
            // it, only ok shows.
            cancel.gameObject.SetActive(cancelAction != null);
            cofirm.gameObject.SetActive(cancelAction != null);
            ok.gameObject.SetActive(cancelAction == null);
            showConfirm();
        }
        protected void showConfirm()
        {
            isActive = true;
            overlayOpacity = 1;
            windowScale = Vector3.one;
        }
        protected void hideConfirm()
        {
            overlayOpacity = 0;
            // isActive stays true until animateWindow sees the fade finish.
            windowScale = new Vector3(0.5f, 0.5f, 0.5f);
        }

        //Buttons callbacks
        public void confirmHitted()
        {
            // A tap on the fading dialog is ignored, so its callback runs once.
            if (overlayOpacity == 0) return;
            // The hide targets are set before the callback runs. A callback that calls Confirm
            // therefore finds isActive true, and its dialog is queued to show after this one
            // fades.
            hideConfirm();
            if (successAction != null)
            {
                successAction();
            }
        }

        public void cancelHitted()
        {
            // Taps during the fade-out are ignored, so each dialog runs at most one callback.
            if (overlayOpacity == 0) return;
            hideConfirm();
            if (cancelAction != null)
            {
                cancelAction();
            }
            else if (successAction != null)
            {
                successAction();
            }

            
        }


    }


    //Information box should contain
    public struct Confirmation
    {
        public string header;
        public string text;

        string _cancelText;
        /// <summary>
        /// A null text reads back as empty, so showConfirm passes an empty string rather than null
        /// for the button labels.
        /// </summary>
        public string cancelText { get { return _cancelText == null ? string.Empty : _cancelText; } set { _cancelText = value; } }

        string _confrimText;
        public string confirmText { get { return _confrimText == null ? string.Empty : _confrimText; } set { _confrimText = value; } }
        public System.Action successCallback;

        public System.Action cancelCallback;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ValueAnimator;

namespace Popup
{
    /// <summary>
    /// The one popup: shows a copy of some content under a translated header, animates in and out,
    /// and keeps the windows it replaced, when asked to, so that Back returns through them.
    /// </summary>
    [RequireComponent(typeof(ValAnimator))]
    public class PopupWindow : MonoBehaviour
    {
        public static PopupWindow instance;
        public static bool isActive;
        public static bool isAnimating;

        public RectTransform window;
        public Transform scrollContent;
        public Transform body;
        public TMP_Text headerText;
        public Button backButton;
        public Button closeButton;
        public Button overlay;
        public float animationTime = 0.25f;

        class Entry
        {
            public GameObject content;
            public string header;
            public bool closeButton;
            public float width;
            public bool closeOnOverlay;
        }

        Entry current;
        Stack<Entry> history = new Stack<Entry>();
        ValAnimator animator;
        float defaultWidth;

        void Awake()
        {
            instance = this;
            isActive = false;
            isAnimating = false;
            animator = GetComponent<ValAnimator>();
            defaultWidth = window.sizeDelta.x;
            backButton.onClick.AddListener(Back);
            closeButton.onClick.AddListener(Hide);
            overlay.onClick.AddListener(() => {
                if (current != null && current.closeOnOverlay)
                    Hide();
            });
            // Hidden as a closed popup leaves it, so the first show animates in too.
            window.GetComponent<CanvasGroup>().alpha = 0;
            window.localScale = Vector3.one * 0.8f;
            window.gameObject.SetActive(false);
            overlay.gameObject.SetActive(false);
        }

        // Escape goes back while the popup is shown; after Update, so others that leave Escape to an active popup
        // (UISkillVisualiser) still see it active in this frame.
        void LateUpdate()
        {
            if (isActive && Input.GetKeyDown(KeyCode.Escape))
                Back();
        }

        /// <summary>
        /// Shows a copy of content and hands it to onCreated. With stack the shown window is kept
        /// for Back, otherwise every kept window is closed. A width of 0 keeps the default width.
        /// </summary>
        public void ShowPopup(GameObject content, string header, bool stack, Action<GameObject> onCreated = null, bool scrollable = true, bool closeButton = true, float width = 0, bool closeOnOverlay = true)
        {
            if (current != null)
            {
                if (stack && isActive)
                {
                    // The header is kept as shown, since the content may have rewritten it.
                    current.header = headerText.text;
                    current.content.SetActive(false);
                    history.Push(current);
                }
                else
                {
                    Clear();
                }
            }
            GameObject copy = Instantiate(content, scrollable ? scrollContent : body);
            copy.SetActive(true);
            current = new Entry { content = copy, closeButton = closeButton, width = width, closeOnOverlay = closeOnOverlay };
            Layout();
            headerText.SetTranslatedText(header);
            window.gameObject.SetActive(true);
            if (onCreated != null)
                onCreated(copy);
            if (!isActive)
            {
                isActive = true;
                Animate(1, Vector3.one, null);
            }
        }

        /// <summary>
        /// Closes the shown window and returns to the one kept before it; with none kept, hides.
        /// </summary>
        public void Back()
        {
            if (history.Count == 0)
            {
                Hide();
                return;
            }
            Destroy(current.content);
            current = history.Pop();
            current.content.SetActive(true);
            headerText.text = current.header;
            Layout();
        }

        public void Hide()
        {
            if (!isActive)
                return;
            isActive = false;
            Animate(0, Vector3.one * 0.8f, () => {
                Clear();
                window.gameObject.SetActive(false);
                overlay.gameObject.SetActive(false);
            });
        }

        void Layout()
        {
            window.sizeDelta = new Vector2(current.width > 0 ? current.width : defaultWidth, window.sizeDelta.y);
            backButton.gameObject.SetActive(history.Count > 0);
            closeButton.gameObject.SetActive(current.closeButton);
        }

        void Clear()
        {
            if (current != null)
                Destroy(current.content);
            while (history.Count > 0)
                Destroy(history.Pop().content);
            current = null;
        }

        void Animate(float opacity, Vector3 scale, Action done)
        {
            isAnimating = true;
            overlay.gameObject.SetActive(true);
            animator.addAnimation(window, new MultiValue(new GroupOpacity(opacity), new Scale(scale)), animationTime, () => {
                isAnimating = false;
                if (done != null)
                    done();
            }, 0, AnimatorCurve.EaseOut, ValueAnimator.TimeType.RealTime);
        }
    }
}

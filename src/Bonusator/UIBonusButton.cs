/*
 * Button that shows one bonus upgrade and switches between a compact and an expanded look. Every
 * button adds itself to a static buttons list on Start and removes itself on destroy, so expanding
 * one collapses the others. The first click expands the button; a click while it is expanded buys
 * the next upgrade through MoneyManager when the bonus can still grow, then repaints. Repaint
 * animates size, scale and the progress bar through the default ValAnimator and rewrites the texts
 * on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using AdvancedInspector;
using ValueAnimator;

namespace Bonusator
{
    [RequireComponent(typeof(GuiSceneObjectFollow))]
    public class UIBonusButton : MonoBehaviour
    {
        public BonusSetup bonus;
        public Button button;
        public TMP_Text price;
        public TMP_Text bonusName;
        public TMP_Text longText;
        public string longTextFormat;
        public string longTextFormatUpgraded;
        public string shortTextFormat;
        public string fullyUpgradedText = "Upgraded";
        public Vector2 maximalisedSize;
        public Vector2 minimalizedSize;
        public float minimalizedScale = 0.5f;
        public RectTransform scalableTransform;
        public RectTransform progressTransform;

        public float animationSpeed = 0.3f;

        private bool maximalized;

        [Inspect]
        public bool Maximalized { get { return maximalized; } }

        public string clickSound;
        public string clickFullSound;

        public GameObject ObjectToFollow {
            set {
                // Setter only: hands the given object's transform to the required
                // GuiSceneObjectFollow.
                GetComponent<GuiSceneObjectFollow>().objectToFollow = value.transform;
            }
        }
        
        public void Awake()
        {

        }

        public void Start()
        {
            if (bonus != null)
                bonus.Reset();

            AttachAction();            

            // The first button to start creates the static list, which all instances then share.
            if (buttons == null)
                buttons = new List<UIBonusButton>();

            buttons.Add(this);
        }

        [Inspect]
        public void CheckBUttons()
        {
            // Inspector helper that logs the bonus names of the other registered buttons.
            foreach (UIBonusButton b in buttons)
            {
                if (b != this)
                {
                    Debug.Log(b.bonus.bonusName);
                }
            }
        }

        [HideInInspector]
        public static List<UIBonusButton> buttons;

        private void AttachAction()
        {
            button.onClick.AddListener(Clicked);
        }

        /// <summary>
        /// Each enable collapses the button and then force-repaints it with zero duration, so it
        /// appears in its final state.
        /// </summary>
        public void OnEnable()
        {
            Minimalize();
            Repaint(true, true);
        }

        public void Clicked()
        {
            if (!Maximalized)
            {
                Maximalize();
                Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(clickSound);
            }
            else
            {
                // The click sound plays whether or not the purchase succeeds; only a successful
                // buy upgrades the bonus and repaints it.
                if (bonus.Increasable())
                {
                    if (Beldera.Money.MoneyManager.buy(bonus.GetNextPrice()))
                    {
                        bonus.Upgrade();
                        Repaint(true);
                    }

                    Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(clickSound);
                }
                else
                    Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(clickFullSound);
            }
        }

        /// <summary>
        /// The expanded state used by the last animated repaint; Repaint compares against it to
        /// skip the animations when nothing changed.
        /// </summary>
        private bool lastRepaintetStatus;

        public void Minimalize()
        {
            maximalized = false;
            // repaint
            Repaint();
        }

        public void Maximalize()
        {
            maximalized = true;
            // repaint
            Repaint();

            // Collapses every other registered button, so expanding through this path leaves only
            // this one expanded.
            foreach (UIBonusButton b in buttons)
            {
                if (b != this)
                    b.Minimalize();
            }
        }

        public void MinimalizeAll()
        {
            foreach (UIBonusButton b in buttons)
            {
                b.Minimalize();
            }
        }

        public void Repaint(bool force = false, bool immediately = false)
        {
            // The animations run only when the expanded state has changed or force is set; the
            // texts below are refreshed on every call.
            if (lastRepaintetStatus != Maximalized || force)
            {
                var targetSize = Maximalized ? maximalisedSize : minimalizedSize;

                // Expanded means maximalisedSize at scale 1, collapsed means minimalizedSize at
                // minimalizedScale (0.5 by default); with immediately set, the duration is 0.
                ValAnimator.GetDefault().addAnimation(scalableTransform, new MultiValue(new Size(targetSize), new Scale(Maximalized ? Vector3.one : Vector3.one * minimalizedScale)), immediately ? 0 : animationSpeed);

                // The anchors go from (0, 0) to (bonus progress, 1), so the bar's right edge
                // follows the bonus progress.
                ValAnimator.GetDefault().addAnimation(progressTransform, new Anchors(Vector2.zero, new Vector2(bonus.GetProgress(), 1)), immediately ? 0 : animationSpeed);

                lastRepaintetStatus = maximalized;
            }
            
            // Expanded with upgrades left uses longTextFormat, expanded and fully upgraded uses
            // longTextFormatUpgraded, and collapsed uses shortTextFormat; each receives the limit
            // as {0} and the next increment as {1}.
            longText.text = string.Format(Maximalized ? bonus.Increasable() ? longTextFormat : longTextFormatUpgraded : shortTextFormat, bonus.GetLimit(), bonus.GetNextDeltaIncrement());

            if (bonus.Increasable())
            {
                price.text = "^ " + bonus.GetNextPrice();
            }
            else
            {
                // Once the bonus cannot grow, the price label shows the translated
                // fullyUpgradedText instead of a price.
                price.SetTranslatedText(fullyUpgradedText);
            }

            bonusName.SetTranslatedText(bonus.bonusName);
        }

        public void OnDestroy()
        {
            // Leaving the shared list keeps later Maximalize and MinimalizeAll calls away from
            // destroyed buttons.
            buttons.Remove(this);
        }



    }
}

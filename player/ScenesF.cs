using System;
using System.Linq;
using Beldera.JSONBase;
using Gesturator;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValueAnimator;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The leaves of a pad: one per code of the gestures table, and one for the first leg of each two-leg code.</summary>
        public static int[] LeafCodesF()
        {
            var codes = JSONBaseManager.getDatabase<Gesture>().data.Values.Select(g => g.gesture).ToList();
            return codes.Concat(codes.Where(c => c > 9).Select(c => c / 10)).Distinct().OrderBy(c => c).ToArray();
        }

        /// <summary>
        /// The tower scene's area F objects: the gesture pad (Level.gesturator), the tutorial pad with its finger, the end
        /// screen with the continue offer that the popup shows, the unlock hints and the replay objects. Called by the
        /// tower scene's builder before it activates the level and the HUD.
        /// </summary>
        static partial void BuildTowerF(TowerParts t)
        {
            Transform hud = t.hud;
            UiF("TutorialAnimator", hud).AddComponent<ValAnimator>().id = "tutorial";

            var pad = UiF("Gesturator", hud, typeof(GesturatorScaler)).AddComponent<GesturatorRoot>();
            pad.transform.position = new Vector3(Screen.width / 2f, Screen.height * 0.2f, 0f);
            pad.image = pad.gameObject.AddComponent<SVGImage>();
            pad.gAnimator = pad.gameObject.AddComponent<ValAnimator>();
            pad.leafs = LeavesF<GesturatorLeaf>(pad.transform);
            t.level.gesturator = pad;

            var finger = UiF("TutorialFinger", hud, typeof(SVGImage)).GetComponent<SVGImage>();
            finger.rectTransform.anchorMin = finger.rectTransform.anchorMax = new Vector2(0.5f, 0f);
            var tutorialPad = UiF("TutorialGesturator", hud).AddComponent<GesturatorTutorialRoot>();
            tutorialPad.image = tutorialPad.gameObject.AddComponent<SVGImage>();
            tutorialPad.mousePosition = finger.rectTransform;
            tutorialPad.gAnimator = tutorialPad.gameObject.AddComponent<ValAnimator>();
            tutorialPad.gestEnabled = false;
            tutorialPad.leafs = LeavesF<GesturatorTutorialLeaf>(tutorialPad.transform);
            var tutorial = UiF("GuiTutorialFinger", hud).AddComponent<GuiTutorialFinger>();
            tutorial.finger = finger;
            tutorial.gesture = tutorialPad;
            tutorial.canvas = (RectTransform)hud;
            tutorial.testTime = 0.3f;

            BuildEndScreenF(hud);
            Make("GestureHints", t.levelObject.transform, typeof(ResolveNewUnlockedGestures));

            var replay = Make("Replay", t.levelObject.transform, typeof(GestureReplay), typeof(CameraChanger), typeof(TerrainModeChanger));
            var global = replay.AddComponent<GlobalReplay>();
            global.recordMc = global.replayMc = t.mc;
            global.gestureReplay = replay.GetComponent<GestureReplay>();
            global.cameraChanger = replay.GetComponent<CameraChanger>();
            global.terrainModeChanger = replay.GetComponent<TerrainModeChanger>();

            var animator = t.player.GetComponent<Animator>();
            animator.SetStateLength("climb", 0.5f);
            animator.SetStateLength("jump", 0.6f);
            foreach (var flip in new[] { "frontflip", "backflip", "wallbackflip" })
                animator.SetStateLength(flip, 0.8f);
        }

        /// <summary>An object on the HUD canvas (its transform a RectTransform) with the given components.</summary>
        public static GameObject UiF(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        static T[] LeavesF<T>(Transform pad) where T : GesturatorLeaf
        {
            return LeafCodesF().Select(code =>
            {
                var leaf = UiF("leaf " + code, pad, typeof(SVGImage)).AddComponent<T>();
                leaf.gesture = code;
                leaf.image = leaf.GetComponent<SVGImage>();
                return leaf;
            }).ToArray();
        }

        static TMPTextCountUpdate CounterF(string name, Transform parent)
        {
            var counter = UiF(name, parent, typeof(TextMeshProUGUI)).AddComponent<TMPTextCountUpdate>();
            counter.text = counter.GetComponent<TMP_Text>();
            counter.time = 0.3f;
            return counter;
        }

        static Button ButtonF(string name, Transform parent, UnityAction onClick)
        {
            var button = UiF(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddPersistentListener(onClick);
            return button;
        }

        static TMP_Text TextF(string name, Transform parent, string text = "")
        {
            var label = UiF(name, parent, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            label.text = text;
            return label;
        }

        /// <summary>The end screen (EndGameController) and the continue offer it shows in the popup.</summary>
        static void BuildEndScreenF(Transform hud)
        {
            var endObject = UiF("EndGame", hud);
            var end = endObject.AddComponent<EndGameController>();
            end.background = UiF("EndBackground", endObject.transform, typeof(Image)).GetComponent<Image>();
            end.controlAnimator = UiF("Controls", endObject.transform, typeof(Animator)).GetComponent<Animator>();

            var menu = UiF("EndMenu", endObject.transform, typeof(CanvasGroup), typeof(Animator));
            menu.SetActive(false);
            end.endMenu = (RectTransform)menu.transform;
            end.endMenuGroup = menu.GetComponent<CanvasGroup>();
            end.endMenuAnimator = menu.GetComponent<Animator>();
            end.score = CounterF("Score", menu.transform);
            end.time = CounterF("Time", menu.transform);
            end.level = CounterF("Level", menu.transform);
            end.total = CounterF("Total", menu.transform);
            end.totalMoney = CounterF("Coins", menu.transform);
            end.doubleCoins = ButtonF("DoubleCoins", menu.transform, end.ShowDoubleAd);
            ButtonF("Replay", menu.transform, end.replay);
            end.variants = new[] { "GESTURE_UNLOCKED", "TRICK_AVAILABLE" }.Select(name =>
            {
                var variant = UiF(name, menu.transform);
                TextF("Text", variant.transform, name == "GESTURE_UNLOCKED" ? "New gesture unlocked" : "New trick available");
                variant.SetActive(false);
                return new Variant { name = name, enable = variant };
            }).ToArray();
            end.animationSetup = endObject.AddComponent<ValAnimationSet>();
            end.animationSetup.animator = endObject.AddComponent<ValAnimator>();
            end.animationSetup.animations = new ValAnimation[0];
            end.animationName = "show";
            end.animatedParts = new[] { new ShowPart { part = end.score.transform }, new ShowPart { part = end.total.transform, timeOffset = 0.2f } };

            var highlights = UiF("Highlights", menu.transform).AddComponent<Beldera.UI.UIListViewer>();
            highlights.content = (RectTransform)highlights.transform;
            var row = UiF("Row", highlights.transform);
            row.SetActive(false);
            highlights.itemTemplate = row.AddComponent<Beldera.UI.UIListItem>();
            highlights.itemTemplate.texts = new[] { TextF("Name", row.transform), TextF("Value", row.transform) };
            highlights.itemTemplate.svgImages = new[] { UiF("Icon", row.transform, typeof(SVGImage)).GetComponent<SVGImage>() };
            end.gameHighlights = highlights;
            end.trickIcon = ScriptableObject.CreateInstance<SVGAsset>();

            // The popup shows a copy of this inactive template; the copy's buttons call the copy.
            var offer = UiF("ContinueController", endObject.transform);
            offer.SetActive(false);
            var cont = offer.AddComponent<ContinueController>();
            cont.time = 5;
            cont.progress = UiF("Progress", offer.transform, typeof(Image)).GetComponent<Image>();
            cont.text = TextF("Countdown", offer.transform);
            cont.resurrectionPriceText = TextF("Price", offer.transform);
            cont.buttonPrice = ButtonF("BuyContinue", offer.transform, cont.BuyResurection);
            cont.buttonAd = ButtonF("AdContinue", offer.transform, cont.ShowAd);
            cont.buttonPurchased = ButtonF("StoredContinue", offer.transform, cont.UsePurchasedResurrection);
            cont.purchasedAmount = TextF("StoredCount", cont.buttonPurchased.transform);
            end.continueController = cont;
        }
    }
}

/*
 * Builds the tower scene's gesture and end-of-run objects in code. LeafCodesF reads the gestures
 * table to decide which leaves a pad needs, and LeavesF creates one leaf per code for both the
 * playing pad and the tutorial pads. BuildTowerF hangs the pads, the tutorial finger, the end
 * screen, the unlock hints and the replay objects under the HUD and the level object from
 * TowerParts, and hands the pad to the level. BuildEndScreenF builds the end menu, its counters
 * and highlight list, and an inactive continue offer for the popup to copy. The gestures database
 * has to be loaded before any pad is built.
 */
using System;
using System.Linq;
using Beldera.JSONBase;
using Gesturator;
using SVGImporter;
using TMPro;
using Levels;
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
            // The table must be loaded when this runs.
            var codes = JSONBaseManager.getDatabase<Gesture>().data.Values.Select(g => g.gesture).ToList();
            // Each two-leg code also adds its first leg, c / 10. For example, codes 3, 12 and 14
            // give 3, 12, 14, 1 and 1, which become 1, 3, 12, 14 after Distinct and the sort.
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
            // Animator for the tutorial, found by the id "tutorial".
            Ui("TutorialAnimator", hud).gameObject.AddComponent<ValAnimator>().id = "tutorial";

            var pad = Ui("Gesturator", hud, typeof(GesturatorScaler)).gameObject.AddComponent<GesturatorRoot>();
            // Placed in screen pixels, read once at build time: horizontally centred and at 20% of
            // the height. For example, 1080 × 1920 gives (540, 384).
            pad.transform.position = new Vector3(Screen.width / 2f, Screen.height * 0.2f, 0f);
            pad.image = pad.gameObject.AddComponent<SVGImage>();
            pad.gAnimator = pad.gameObject.AddComponent<ValAnimator>();
            // The pad gets one leaf per leaf code.
            pad.leafs = LeavesF<GesturatorLeaf>(pad.transform);
            t.level.gesturator = pad;

            var finger = Ui("TutorialFinger", hud, typeof(SVGImage)).gameObject.GetComponent<SVGImage>();
            // The finger is anchored at the bottom centre of the HUD.
            finger.rectTransform.anchorMin = finger.rectTransform.anchorMax = new Vector2(0.5f, 0f);
            var tutorialPad = Ui("TutorialGesturator", hud).gameObject.AddComponent<GesturatorTutorialRoot>();
            tutorialPad.image = tutorialPad.gameObject.AddComponent<SVGImage>();
            tutorialPad.mousePosition = finger.rectTransform;
            tutorialPad.gAnimator = tutorialPad.gameObject.AddComponent<ValAnimator>();
            // Gestures on the tutorial pad start disabled.
            tutorialPad.gestEnabled = false;
            tutorialPad.leafs = LeavesF<GesturatorTutorialLeaf>(tutorialPad.transform);
            var tutorial = Ui("GuiTutorialFinger", hud).gameObject.AddComponent<GuiTutorialFinger>();
            tutorial.finger = finger;
            tutorial.gesture = tutorialPad;
            // The HUD must be a RectTransform, or this cast throws.
            tutorial.canvas = (RectTransform)hud;
            tutorial.testTime = 0.3f;

            // The end screen's Menu button uses the level object's LevelOperationsHelper to leave
            // the level.
            BuildEndScreenF(hud, t.levelObject.GetComponent<LevelOperationsHelper>());
            Make("GestureHints", t.levelObject.transform, typeof(ResolveNewUnlockedGestures));

            var replay = Make("Replay", t.levelObject.transform, typeof(GestureReplay), typeof(CameraChanger), typeof(TerrainModeChanger));
            var global = replay.AddComponent<GlobalReplay>();
            // The same object is used both to record and to replay.
            global.recordMc = global.replayMc = t.mc;
            global.gestureReplay = replay.GetComponent<GestureReplay>();
            global.cameraChanger = replay.GetComponent<CameraChanger>();
            global.terrainModeChanger = replay.GetComponent<TerrainModeChanger>();
            // The run is recorded from its start, once the scene's objects are awake, for the end screen's Replay.
            var record = replay.AddComponent<Beldera.EnableDisableActions>();
            record.delay = 0.01f;
            // StartRecord runs when the Replay object is enabled, after a delay of 0.01.
            record.onEnable.AddPersistentListener(global.StartRecord);

            var animator = t.player.GetComponent<Animator>();
            // Climb is set to 0.5 and jump to 0.6. The three flips below are each set to 0.8.
            animator.SetStateLength("climb", 0.5f);
            animator.SetStateLength("jump", 0.6f);
            foreach (var flip in new[] { "frontflip", "backflip", "wallbackflip" })
                animator.SetStateLength(flip, 0.8f);
        }

        static T[] LeavesF<T>(Transform pad) where T : GesturatorLeaf
        {
            // LeafCodesF is read again on every call, so each pad reflects the table as it is when
            // the pad is built.
            return LeafCodesF().Select(code =>
            {
                // Leaves are named after their code, for example "leaf 12", and each one carries
                // an SVGImage.
                var leaf = Ui("leaf " + code, pad, typeof(SVGImage)).gameObject.AddComponent<T>();
                leaf.gesture = code;
                leaf.image = leaf.GetComponent<SVGImage>();
                return leaf;
            }).ToArray();
        }

        static TMPTextCountUpdate CounterF(string name, Transform parent)
        {
            var counter = Ui(name, parent, typeof(TextMeshProUGUI)).gameObject.AddComponent<TMPTextCountUpdate>();
            counter.text = counter.GetComponent<TMP_Text>();
            // Every counter uses the same time of 0.3.
            counter.time = 0.3f;
            return counter;
        }

        /// <summary>The end screen (EndGameController) and the continue offer it shows in the popup.</summary>
        static void BuildEndScreenF(Transform hud, LevelOperationsHelper operations)
        {
            var endObject = Ui("EndGame", hud).gameObject;
            var end = endObject.AddComponent<EndGameController>();
            end.background = Ui("EndBackground", endObject.transform, typeof(Image)).gameObject.GetComponent<Image>();
            end.controlAnimator = Ui("Controls", endObject.transform, typeof(Animator)).gameObject.GetComponent<Animator>();

            var menu = Ui("EndMenu", endObject.transform, typeof(CanvasGroup), typeof(Animator)).gameObject;
            // The end menu starts hidden.
            menu.SetActive(false);
            end.endMenu = (RectTransform)menu.transform;
            end.endMenuGroup = menu.GetComponent<CanvasGroup>();
            end.endMenuAnimator = menu.GetComponent<Animator>();
            end.score = CounterF("Score", menu.transform);
            end.time = CounterF("Time", menu.transform);
            end.level = CounterF("Level", menu.transform);
            end.total = CounterF("Total", menu.transform);
            end.totalMoney = CounterF("Coins", menu.transform);
            // DoubleCoins calls ShowDoubleAd, and Replay calls end.replay.
            end.doubleCoins = UiButton("DoubleCoins", menu.transform, end.ShowDoubleAd).GetComponent<Button>();
            UiButton("Replay", menu.transform, end.replay).GetComponent<Button>();
            UiButton("Menu", menu.transform, () =>
            {
                // exit runs on the level first, and then the LevelLoader singleton loads the menu.
                operations.exit();
                Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(Menu);
            });
            // Each variant's name matches its key. Its object holds a text and starts hidden.
            end.variants = new[] { "GESTURE_UNLOCKED", "TRICK_AVAILABLE" }.Select(name =>
            {
                var variant = Ui(name, menu.transform).gameObject;
                Label("Text", variant.transform, name == "GESTURE_UNLOCKED" ? "New gesture unlocked" : "New trick available");
                variant.SetActive(false);
                return new Variant { name = name, enable = variant };
            }).ToArray();
            end.animationSetup = endObject.AddComponent<ValAnimationSet>();
            end.animationSetup.animator = endObject.AddComponent<ValAnimator>();
            // The animation set starts with no animations. "show" is the animation name given to
            // the controller.
            end.animationSetup.animations = new ValAnimation[0];
            end.animationName = "show";
            // Score uses the default offset and total starts 0.2 later.
            end.animatedParts = new[] { new ShowPart { part = end.score.transform }, new ShowPart { part = end.total.transform, timeOffset = 0.2f } };

            var highlights = Ui("Highlights", menu.transform).gameObject.AddComponent<Beldera.UI.UIListViewer>();
            // Highlight rows go directly under the list object.
            highlights.content = (RectTransform)highlights.transform;
            var row = Ui("Row", highlights.transform).gameObject;
            row.SetActive(false);
            // An inactive row template with a Name text, a Value text and one SVG icon.
            highlights.itemTemplate = row.AddComponent<Beldera.UI.UIListItem>();
            highlights.itemTemplate.texts = new[] { Label("Name", row.transform), Label("Value", row.transform) };
            highlights.itemTemplate.svgImages = new[] { Ui("Icon", row.transform, typeof(SVGImage)).gameObject.GetComponent<SVGImage>() };
            end.gameHighlights = highlights;
            // A blank SVGAsset instance.
            end.trickIcon = ScriptableObject.CreateInstance<SVGAsset>();

            // The popup shows a copy of this inactive template; the copy's buttons call the copy.
            var offer = Ui("ContinueController", endObject.transform).gameObject;
            offer.SetActive(false);
            var cont = offer.AddComponent<ContinueController>();
            // The countdown time is 5.
            cont.time = 5;
            cont.progress = Ui("Progress", offer.transform, typeof(Image)).gameObject.GetComponent<Image>();
            cont.text = Label("Countdown", offer.transform);
            cont.resurrectionPriceText = Label("Price", offer.transform);
            cont.buttonPrice = UiButton("BuyContinue", offer.transform, cont.BuyResurection).GetComponent<Button>();
            cont.buttonAd = UiButton("AdContinue", offer.transform, cont.ShowAd).GetComponent<Button>();
            cont.buttonPurchased = UiButton("StoredContinue", offer.transform, cont.UsePurchasedResurrection).GetComponent<Button>();
            // The stored count label sits inside the StoredContinue button.
            cont.purchasedAmount = Label("StoredCount", cont.buttonPurchased.transform);
            end.continueController = cont;
        }
    }
}

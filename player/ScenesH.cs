/*
 * Builds the challenge system for the tower scene and the trick tree for the menu scene in code.
 * Both Add methods return the component they find already under the given parent, so a second call
 * adds nothing. AddMenuH builds the tree's leaf and row templates, its show and hide animations,
 * the buy area and the tutorial pad, and then registers the TricksShow and TricksHide operations
 * on the menu's MenuOperations. Opening the panel runs through those operations. The tree itself
 * is initialised when its button group is first enabled, not when the panel is opened.
 */
using Beldera.Challenges;
using Beldera.InApp;
using Beldera.UI;
using Gesturator;
using SkillVisualiser;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValueAnimator;

namespace Player
{
    // Area H's objects as the scenes hold them: the challenge, its checkers and its progress on the HUD (tower scene);
    // the trick tree, its trick preview and the button that shows the challenge's trick in it (menu scene).
    public static partial class Scenes
    {
        // A row of the trick list: a tap on it also hovers its trick (after the row's own preview action, which the
        // list adds when it fills the row, before this Start).
        public class TrickRowHover : MonoBehaviour
        {
            /// <summary>
            /// The visualiser whose trick is hovered when the row is tapped.
            /// </summary>
            public UISkillVisualiser visualiser;

            void Start()
            {
                // Hovers by the GameObject's name, so each row object has to carry its trick's
                // name. buttons[0] is the row's own Button.
                GetComponent<UIListItem>().buttons[0].onClick.AddListener(() => visualiser.hoverTrick(name));
            }
        }

        // Tower scene: the ChallengeManager with one checker per kind (under the Level object) and the challenge's
        // name and progress bar (UIChallengeVisualiser) on the HUD.
        public static ChallengeManager AddTowerH(TowerParts t)
        {
            // Inactive children count too, so a manager built earlier is found and returned
            // without adding anything.
            var built = t.levelObject.GetComponentInChildren<ChallengeManager>(true);
            if (built != null)
                return built;
            var ui = MakeInactive("Challenge", t.hud);
            var visualiser = ui.AddComponent<UIChallengeVisualiser>();
            visualiser.visual = Ui("ChallengeProgress", ui.transform).gameObject;
            visualiser.progressImage = Ui("Fill", visualiser.visual.transform, typeof(Image)).GetComponent<Image>();
            // A Filled image, so the fill amount shows the challenge's progress.
            visualiser.progressImage.type = Image.Type.Filled;

            var go = MakeInactive("Challenges", t.levelObject.transform);
            var manager = go.AddComponent<ChallengeManager>();
            // The challenge name label sits under the HUD object, not under the manager.
            manager.challengeText = Label("ChallengeName", ui.transform);
            foreach (var kind in new[] { typeof(RunChecker), typeof(StayChecker), typeof(ComboChecker), typeof(DontTurnChecker),
                typeof(TrickChecker), typeof(MulticountTrickChecker), typeof(TrickOnTopChecker), typeof(NearTrickChecker) })
                go.AddComponent(kind);
            // The manager is switched on before its HUD.
            go.SetActive(true);
            ui.SetActive(true);
            return manager;
        }

        // Menu scene: the trick tree panel (opened by "Tricks", the menu's TricksShow), the trick preview, and the
        // "ChallengeTrick" button that walks the menu back home and opens the tree on the challenge's trick. Uses the
        // MenuOperations under the root (made here when there is none) and adds to it the views it needs.
        public static UISkillVisualiser AddMenuH(Transform root)
        {
            // Inactive children count too, so a visualiser built earlier is found and returned
            // without adding anything.
            var built = root.GetComponentInChildren<UISkillVisualiser>(true);
            if (built != null)
                return built;
            var menu = root.GetComponentInChildren<MenuOperations>(true);
            if (menu == null)
                menu = Make("MenuOperations", root, typeof(MenuOperations)).GetComponent<MenuOperations>();

            var preview = Make("TrickPreview", root, typeof(TrickPreview)).GetComponent<TrickPreview>();
            preview.runner = Make("PreviewRunner", preview.transform, typeof(Animator)).GetComponent<Animator>();

            var panel = Ui("Tricks", root).gameObject;
            // The panel starts hidden and is opened only through the TricksShow operation.
            panel.SetActive(false);
            Ui("TutorialAnimator", panel.transform, typeof(ValAnimator)).GetComponent<ValAnimator>().id = "tutorial";
            var tree = Ui("Tree", panel.transform, typeof(ValAnimator), typeof(ValAnimationSet));
            var visualiser = tree.gameObject.AddComponent<UISkillVisualiser>();
            // Prefix for the trick tree's in-app product names.
            visualiser.inAppPurchasePrefixName = "gesture.unlock.";
            visualiser.leafParent = tree;
            visualiser.template = LeafTemplateH(tree);
            visualiser.icons = ScriptableObject.CreateInstance<IconList>();
            visualiser.icons.icons = new Sprite[3];
            // Three blank 8 × 8 sprites.
            for (int i = 0; i < 3; i++)
                visualiser.icons.icons[i] = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one / 2);
            visualiser.purchasedTrickColor = Color.green;
            visualiser.trickColor = Color.gray;
            visualiser.purchasedTrickTextColor = Color.black;
            visualiser.trickColorText = Color.white;

            var list = Ui("TrickList", panel.transform, typeof(UIListViewer));
            // The trick list starts hidden. The listShow animation switches it on.
            list.gameObject.SetActive(false);
            visualiser.tricksList = list.GetComponent<UIListViewer>();
            visualiser.tricksList.content = Ui("content", list);
            visualiser.tricksList.itemTemplate = RowTemplateH(list, visualiser);

            var sets = tree.GetComponent<ValAnimationSet>();
            sets.animator = tree.GetComponent<ValAnimator>();
            sets.animations = new[]
            {
                AnimationH("show", null, Vector3.one, null), AnimationH("hide", null, Vector3.zero, null),
                AnimationH("listShow", list, Vector3.one, () => list.gameObject.SetActive(true)),
                AnimationH("listHide", list, Vector3.zero, () => list.gameObject.SetActive(false)),
            };
            // Each animation lasts 0.2 and scales to the given vector. "show" and "hide" have no
            // target.
            visualiser.valAnimation = sets;

            visualiser.buyArea = Ui("BuyArea", panel.transform);
            var buy = UiButton("Buy", visualiser.buyArea, visualiser.buyActualTrick);
            // The Buy button holds both the "Buy" text and the lock image.
            visualiser.buyText = Label("BuyText", buy, "Buy").gameObject;
            visualiser.lockImage = Ui("Locked", buy, typeof(Image)).gameObject;
            visualiser.actualPrice = Label("Price", visualiser.buyArea);
            // The buy area starts hidden.
            visualiser.buyArea.gameObject.SetActive(false);
            visualiser.percent = Label("Percent", panel.transform);
            // Back calls the visualiser's backButton.
            UiButton("Back", panel.transform, visualiser.backButton, "Back");
            visualiser.inAppList = Engine.CreatePrefab("ui/unlockGesture", p =>
            {
                p.AddComponent<RectTransform>();
                foreach (var name in new[] { "UnlockGesture", "UnlockAll" })
                {
                    var product = UiButton(name, p.transform, null).gameObject.AddComponent<ProductConnector>();
                    // UnlockAll is bound to Info.UNLOCK_ALL_GESTURES_ID. Each product gets a price
                    // label.
                    product.productId = name == "UnlockAll" ? Beldera.Tetrun.Info.UNLOCK_ALL_GESTURES_ID : "";
                    product.priceText = Label("price", product.transform);
                }
            });

            var fingerObject = Ui("Finger", panel.transform, typeof(SVGImage));
            var pad = Ui("TutorialGesturator", panel.transform).gameObject.AddComponent<GesturatorTutorialRoot>();
            pad.image = pad.gameObject.AddComponent<SVGImage>();
            pad.mousePosition = fingerObject;
            pad.gestEnabled = false;
            // This second tutorial pad reuses area F's leaf builder, so it has the same leaves as
            // the tower pad.
            pad.leafs = LeavesF<GesturatorTutorialLeaf>(pad.transform);
            var finger = Ui("GuiTutorialFinger", panel.transform).gameObject.AddComponent<GuiTutorialFinger>();
            finger.finger = fingerObject.GetComponent<SVGImage>();
            finger.gesture = pad;
            finger.canvas = (RectTransform)panel.transform;
            // The finger is limited to the panel, and testTime is 0.3.
            finger.testTime = 0.3f;

            var back = new UnityEvent();
            // The tree's way back to the menu is the TricksHide operation.
            back.AddPersistentListener(() => menu.InvokeOperation(MenuOperation.TricksHide));
            visualiser.backToMenuAction = back;
            var show = new MenuOperations.Operation { operation = MenuOperation.TricksShow, view = "tricks", back = MenuOperation.TricksHide };
            // The panel is switched on before SetTrickByChallenge runs, so the trick is selected
            // in an active tree.
            show.actions.AddPersistentListener(() => panel.SetActive(true));
            show.actions.AddPersistentListener(visualiser.SetTrickByChallenge);
            var hide = new MenuOperations.Operation { operation = MenuOperation.TricksHide, view = "home", back = MenuOperation.HomeShow };
            hide.actions.AddPersistentListener(() => panel.SetActive(false));
            var home = new MenuOperations.Operation { operation = MenuOperation.HomeShow, view = "home", back = MenuOperation.HomeShow };
            // Works on a copy of the existing operations. Any TricksShow or TricksHide entries are
            // removed first, so there is only one of each.
            var operations = new System.Collections.Generic.List<MenuOperations.Operation>(menu.operations);
            operations.RemoveAll(o => o.operation == MenuOperation.TricksShow || o.operation == MenuOperation.TricksHide);
            operations.Add(show);
            operations.Add(hide);
            // HomeShow is added only when the menu has none, because TricksHide goes back to it.
            if (!operations.Exists(o => o.operation == MenuOperation.HomeShow))
                operations.Add(home);
            // The edited list is written back as a new array.
            menu.operations = operations.ToArray();

            // The tree is built when the menu starts (not when the panel first opens), so its marks are there on a first opening.
            var buttons = MakeInactive("TrickButtons", root).AddComponent<RectTransform>();
            // The listener is added before the object is switched on, so InitAsync runs when it is
            // activated.
            buttons.gameObject.AddComponent<Beldera.EnableDisableActions>().onEnable.AddPersistentListener(visualiser.InitAsync);
            buttons.gameObject.SetActive(true);
            UiButton("TricksButton", buttons, () => menu.InvokeOperation(MenuOperation.TricksShow), "Tricks");
            // The "Challenge trick" button runs through this component, which knows both the
            // visualiser and the menu operations.
            var anywhere = Make("PreviewTrickFromAnywhere", buttons, typeof(PreviewTrickFromAnywhere)).GetComponent<PreviewTrickFromAnywhere>();
            anywhere.visualiser = visualiser;
            anywhere.menuOperations = menu;
            UiButton("ChallengeTrick", buttons, anywhere.Show, "Challenge trick");
            return visualiser;
        }

        // The leaf of a gesture: its button, lock and challenge marks, and the place of its child leaves.
        static UIGesture LeafTemplateH(Transform tree)
        {
            // One template for every gesture leaf: its root Button and background Image are on the
            // same object.
            var leaf = Ui("template", tree, typeof(Image), typeof(Button)).gameObject.AddComponent<UIGesture>();
            leaf.rootButton = leaf.GetComponent<Button>();
            leaf.background = leaf.GetComponent<Image>();
            leaf.@lock = Ui("lock", leaf.transform, typeof(Image)).gameObject;
            leaf.challengeIcon = Ui("challenge", leaf.transform, typeof(Image)).gameObject;
            leaf.rootForChilds = Ui("childs", leaf.transform);
            // Child leaves are placed 120 units above the leaf, in local space.
            leaf.rootForChilds.localPosition = new Vector3(0, 120, 0);
            return leaf;
        }

        // A row: name and price texts, terrain icon, challenge mark, background and text colours, and its button.
        static UIListItem RowTemplateH(Transform list, UISkillVisualiser visualiser)
        {
            var row = Ui("row", list, typeof(Image), typeof(Button));
            // Rows are 500 × 80 and the template stays inactive.
            row.sizeDelta = new Vector2(500, 80);
            row.gameObject.SetActive(false);
            var item = row.gameObject.AddComponent<UIListItem>();
            var name = Label("name", row);
            // texts[0] is the name and texts[1] is the price.
            item.texts = new[] { name, Label("price", row) };
            item.images = new[] { Ui("terrain", row, typeof(Image)).GetComponent<Image>() };
            var mark = Ui("challenge", row, typeof(SVGImage));
            // The challenge mark starts hidden.
            mark.gameObject.SetActive(false);
            item.svgImages = new[] { mark.GetComponent<SVGImage>() };
            // The list can colour both the background and the name text.
            item.colors = new Graphic[] { row.GetComponent<Image>(), name };
            item.buttons = new[] { row.GetComponent<Button>() };
            // TrickRowHover's Start reads buttons[0], which is the row's Button.
            row.gameObject.AddComponent<TrickRowHover>().visualiser = visualiser;
            return item;
        }

        static ValAnimation AnimationH(string name, Transform target, Vector3 scale, UnityAction callback)
        {
            var animation = new ValAnimation { name = name, target = target, duration = 0.2f, callback = new UnityEvent(), initValue = new AnimationValue() };
            // Scales to the given vector over 0.2.
            animation.value = new AnimationValue { attribute = ValueAnimator.Attribute.Scale, vector = scale };
            if (callback != null)
                animation.callback.AddPersistentListener(callback);
            // A shrink calls back at the end, and a grow at the start. For example, listHide
            // scales to zero and then switches the list off, while listShow switches it on before
            // it grows.
            animation.normalisedCallbackTime = scale == Vector3.zero ? 1 : 0;
            return animation;
        }
    }
}

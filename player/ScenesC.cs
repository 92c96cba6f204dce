using Beldera.Guide;
using Beldera.InApp;
using Beldera.Wearable2;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Player
{
    // Area C's objects as the scenes hold them: the stores (permanent scene), the wardrobe and the guide (menu scene),
    // the hint bulb (tower scene).
    public static partial class Scenes
    {
        // Permanent scene, under the PermanentContainer root: the coin catalogue and the in-app store.
        public static void AddPermanentC(Transform root)
        {
            Make("StoreManager", root, typeof(Store.StoreManager));
            Make("IAPStoreManager", root, typeof(IAPStoreManager));
        }

        // Menu scene: the figure wearing the saved clothes with a button per item, and the menu guide.
        public static void AddMenuC(Transform root)
        {
            AddWardrobe(root);
            AddGuide(root);
        }

        // The cloth setup asset: layers of the figure's texture and one item per wearable product of the catalogue.
        public static WearableComponent AddWardrobe(Transform root)
        {
            var setup = ScriptableObject.CreateInstance<WearableSetup>();
            var head = new Layer { name = "head", mode = LayerMode.Overwrite, maskColor = Color.red, detailMaskColor = new Color(0.5f, 0f, 0f) };
            var body = new Layer { name = "body", mode = LayerMode.Overwrite, maskColor = Color.green, detailMaskColor = new Color(0f, 0.5f, 0f) };
            var stamps = new Layer { name = "stamps", mode = LayerMode.Add, maskColor = Color.blue, detailMaskColor = new Color(0f, 0f, 0.5f) };
            setup.layers = new[] { head, body, stamps };
            var cloth = ScriptableObject.CreateInstance<StoreClothSetup>();
            cloth.setup = setup;
            cloth.items = new[]
            {
                new Item(cloth, 201, head) { category = Category.Cap, texture = new Texture2D(8, 8) },
                new Item(cloth, 202, head) { category = Category.Helmet, texture = new Texture2D(8, 8) },
                new Item(cloth, 203, body) { texture = new Texture2D(8, 8), color = Color.blue },
                new Item(cloth, 204, stamps) { hasAditionalStamp = true, stampSetup = new AdditionalStamp { texture = new Texture2D(8, 8), clip = new Rect(0f, 0f, 1f, 1f), scale = Vector2.one } },
            };
            cloth.defaultIds = new[] { 201, 203 };

            var go = MakeInactive("Wardrobe", root);
            var wearable = go.AddComponent<WearableComponent>();
            wearable.cloth = cloth;
            wearable.root = go.transform;
            wearable.materialToOverwrite = new Material(Shader.Find("Standard"));
            wearable.processingMaterial = new Material(Shader.Find("Hidden/ClothLayer"));
            // "Dressed up": something on each layer.
            var checker = go.AddComponent<ClothAchievementChecker>();
            checker.wearableComponentToCheck = wearable;
            checker.setup = ScriptableObject.CreateInstance<Beldera.Gameserver.ClothAchievementSetup>();
            checker.setup.achievementsToCheck = new[] { new ClothAchievementChecker.ClothAch { key = "OUTFIT", categoryContains = new[]
            {
                new ClothAchievementChecker.ClothAch.Category { name = "head", oneOf = new[] { 201, 202 } },
                new ClothAchievementChecker.ClothAch.Category { name = "body", oneOf = new[] { 203 } },
                new ClothAchievementChecker.ClothAch.Category { name = "stamps", oneOf = new[] { 204 } },
            } } };
            // A button per item: it puts the item on (unless it is worn), keeps the choice and checks the outfit.
            foreach (var item in cloth.items)
            {
                int id = item.id;
                UiButton(item.name, go.transform, () =>
                {
                    if (System.Array.IndexOf(wearable.wearedIds, id) >= 0) return;
                    wearable.setItem(id);
                    wearable.SaveCloths();
                    checker.Check();
                }).GetComponentInChildren<TMP_Text>(true).text = item.name;
            }
            go.SetActive(true);
            return wearable;
        }

        // Steps: a welcome, then "buy_trick" once there are coins for the Frontflip and it is not bought yet.
        public static GuideManager AddGuide(Transform root)
        {
            var go = MakeInactive("Guide", root);
            var money = go.AddComponent<MinMoneyCondition>();
            money.minMoneyToContinue = 300;
            var notBought = go.AddComponent<TrickPurchased>();
            notBought.trickName = "Frontflip";
            var both = go.AddComponent<MultiCondition>();
            both.conditions = new GuideCondition[] { money, notBought };
            var guide = go.AddComponent<GuideManager>();
            guide.steps = new[]
            {
                MakeGuideStep("welcome", null, go.transform, "Welcome! Tap Play to climb the tower."),
                MakeGuideStep("buy_trick", both, go.transform, "You can buy the Frontflip now: open the trick tree."),
            };
            go.SetActive(true);
            return guide;
        }

        // The actions the steps name end them: Play ends the welcome, buying a trick ends its step (menu scene, once its
        // buttons are there).
        public static void AddGuideActionsC(Transform root)
        {
            var operations = root.Find("Guide").gameObject.AddComponent<GuideOperations>();
            root.Find("Play").GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(() => operations.PerformStep("welcome"));
            root.Find("Tricks/BuyArea/Buy").GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(() => operations.PerformStep("buy_trick"));
        }

        static GuideStep MakeGuideStep(string name, GuideCondition waitFor, Transform parent, string text)
        {
            var box = Make(name, parent, typeof(TextMeshProUGUI));
            box.GetComponent<TMP_Text>().text = text;
            box.SetActive(false);
            var step = new GuideStep { name = name, waitFor = waitFor, canStartFrom = true, onShow = new UnityEvent(), onEnd = new UnityEvent(), onCancel = new UnityEvent() };
            step.onShow.AddPersistentListener(() => box.SetActive(true));
            step.onEnd.AddPersistentListener(() => box.SetActive(false));
            return step;
        }

        // Tower scene, under its canvas: one tip of the Hint table per level start.
        public static HintBulb AddHintBulb(Transform canvas)
        {
            var go = new GameObject("HintBulb", typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(canvas, false);
            var bulb = go.AddComponent<HintBulb>();
            bulb.opacityGroup = go.AddComponent<CanvasGroup>();
            bulb.text = Make("Text", go.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            go.SetActive(true);
            return bulb;
        }
    }
}

using System;
using System.Linq;
using Bonusator;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // Area G's objects as the scenes hold them: the bonuses of a run (tower scene), the tower choice with the bonus
    // upgrades and play (menu scene).
    public static partial class Scenes
    {
        public const string NightTower = "tetyNight";

        // Each bonus: name (its setup asset is Resources/bonuses/<name> when it has one), handler, whether its point
        // spawns on the tower. The HUD buttons serve store ids 17, 19 and 21: the first three.
        static readonly Tuple<string, Type, bool>[] BonusesG =
        {
            Tuple.Create("destroyPiece", typeof(DestroyPieceHandler), false),
            Tuple.Create("timeFreeze", typeof(TimeFreezeHandler), false),
            Tuple.Create("fallingPause", typeof(FallingPauseHandler), false),
            Tuple.Create("shield", typeof(ActivateShield), true),
            Tuple.Create("flash", typeof(ActivateFlash), true),
            Tuple.Create("levelsAdd", typeof(LevelsAdd), true),
            Tuple.Create("die", typeof(DieBonus), true),
            Tuple.Create("random", typeof(RandomBonus), true),
            Tuple.Create("pauseCubes", typeof(PauseCubes), true),
        };

        static readonly string[] UpgradableG = BonusesG.Take(6).Select(b => b.Item1).ToArray();

        /// <summary>
        /// Tower scene, once BuildTowerScene has woken its objects: the bonus list with its handlers, the spawner
        /// with its points, the countdown and the HUD bonus buttons, and the end screen's bonus hint.
        /// </summary>
        public static void AddTowerG(TowerParts t)
        {
            if (Resources.Load<GameObject>("BonusPoint") == null)
                Engine.CreatePrefab("BonusPoint", go => go.AddComponent<UniversalBonusPoint>().materialToScale = new Material(Shader.Find("BonusSphere")));
            var point = Resources.Load<AbstractBonusPoint>("BonusPoint");

            var root = MakeInactive("Bonuses", null);
            var manager = root.AddComponent<BonusManager>();
            manager.bonuses = BonusesG.Select(b => new Bonus
            {
                name = b.Item1,
                bonus = UpgradableG.Contains(b.Item1) ? Resources.Load<BonusSetup>("bonuses/" + b.Item1) : null,
                handler = (BonusHandler)root.AddComponent(b.Item2),
                inGameSpawnObject = b.Item3 ? point : null,
            }).ToArray();
            root.GetComponent<DestroyPieceHandler>().mask = t.level.settings.fallingCubeLayer;
            var spawner = Make("BonusSpawner", root.transform).AddComponent<BonusSpawner>();
            spawner.timeToNextSpawn = 8f;

            var countdown = Ui("Countdown", t.hud).gameObject.AddComponent<GuiCountdown>();
            countdown.panel = Ui("Panel", countdown.transform).gameObject;
            countdown.label = Label("Label", countdown.panel.transform);
            countdown.counter = Label("Counter", countdown.panel.transform);
            countdown.panel.SetActive(false);

            var buttons = Ui("BonusButtons", t.hud).gameObject;
            buttons.AddComponent<BonusButtonConnector>().buttons = new[] { "DestroyPiece", "TimeFreeze", "FallingPause" }.Select(name =>
            {
                var b = Ui(name, buttons.transform, typeof(Image), typeof(Button)).gameObject.AddComponent<BonusButton>();
                b.icon = b.GetComponent<Image>();
                b.count = Ui("Count", b.transform, typeof(Text)).GetComponent<Text>();
                return b;
            }).ToArray();

            var end = t.hud.GetComponentInChildren<EndGameController>();
            var hint = Ui("BONUS_UPDATE", end.endMenu);
            Label("Text", hint, "Upgrade your bonuses in the menu");
            hint.gameObject.SetActive(false);
            end.variants = end.variants.Concat(new[] { new Variant { name = "BONUS_UPDATE", enable = hint.gameObject } }).ToArray();

            root.SetActive(true);
        }

        /// <summary>
        /// Menu scene, under its root: the camera on the towers, the tower carousel (TowerSelect with
        /// ScrollRectSnapHelper) with a bonus upgrade button over each bonus place of the shown tower, and the buttons:
        /// "Play" opens the carousel (MenuOperation.TowerShow), "Prev"/"Next" page it, "Go" keeps the choice and loads
        /// that tower.
        /// </summary>
        public static TowerSelect AddMenuG(Transform root)
        {
            var camera = Make("MenuCamera", root, typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 4f, -16f);

            var carousel = Make("TowerCarousel", root);
            var towers = new[] { Tuple.Create("Tety", Tutorial, true), Tuple.Create("Night", NightTower, true), Tuple.Create("Coming soon", "soon", false) }
                .Select((w, i) =>
                {
                    var tower = Make(w.Item1, carousel.transform);
                    tower.transform.localPosition = new Vector3(12f * i, 0f, 0f);
                    var places = UpgradableG.Select((name, j) => Make("Bonus " + name, tower.transform).transform).ToArray();
                    for (int j = 0; j < places.Length; j++)
                        places[j].localPosition = new Vector3(j % 2 == 0 ? -3f : 3f, 1f + 2f * (j / 2), 0f);
                    return new Tower { name = w.Item1, sceneName = w.Item2, root = tower, bonusPoisitions = places, selectable = w.Item3 };
                }).ToArray();

            var view = Ui("Towers", root);
            view.gameObject.SetActive(false);
            view.sizeDelta = new Vector2(Screen.width, Screen.height);
            var select = view.gameObject.AddComponent<TowerSelect>();
            select.towers = towers;
            select.scrolledObject = carousel.transform;
            select.scrollMultiplier = new Vector3(-12f, 0f, 0f);
            select.towerName = Label("TowerName", view);

            // The drag area of the carousel stands outside the view, so its snap helper has started before Play.
            var scroll = Ui("Scroll", root, typeof(ScrollRect)).GetComponent<ScrollRect>();
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(Screen.width, Screen.height / 2f);
            scroll.content = Ui("Content", scroll.transform);
            scroll.content.sizeDelta = new Vector2(Screen.width * towers.Length, Screen.height / 2f);
            scroll.vertical = false;
            var snap = select.snapScroller = scroll.gameObject.AddComponent<ScrollRectSnapHelper>();
            snap.NumberOfScreens = towers.Length;
            snap.onScreenChanged.AddPersistentListener(select.TowerChanged);

            select.bonusesGui = Ui("Bonuses", view).gameObject;
            select.bonuses = UpgradableG.Select(name =>
            {
                var rect = Ui("Upgrade " + name, select.bonusesGui.transform, typeof(Image), typeof(Button));
                var b = rect.gameObject.AddComponent<UIBonusButton>();
                b.bonus = Resources.Load<BonusSetup>("bonuses/" + name);
                b.button = rect.GetComponent<Button>();
                b.scalableTransform = rect;
                b.progressTransform = Ui("Progress", rect, typeof(Image));
                b.bonusName = Label("Name", rect);
                b.price = Label("Price", rect);
                b.longText = Label("Text", rect);
                b.longTextFormat = "{0} now, +{1} with the upgrade";
                b.longTextFormatUpgraded = "{0}, fully upgraded";
                b.shortTextFormat = "{0}";
                b.maximalisedSize = new Vector2(320f, 160f);
                b.minimalizedSize = new Vector2(160f, 80f);
                b.clickSound = b.clickFullSound = "bonus";
                return b;
            }).ToArray();

            var operations = Make("TowerMenu", root).AddComponent<MenuOperations>();
            var show = new MenuOperations.Operation { operation = MenuOperation.TowerShow, view = "tower", back = MenuOperation.HomeShow };
            show.actions.AddPersistentListener(() => view.gameObject.SetActive(true));
            show.actions.AddPersistentListener(select.ShowSelectedTowerImmediatelly);
            show.actions.AddPersistentListener(() => select.bonusesGui.SetActive(true));
            operations.operations = new[] { show };
            UiButton("Play", root, () => operations.InvokeOperation(MenuOperation.TowerShow));
            UiButton("Prev", view, snap.down);
            UiButton("Next", view, snap.up);
            UiButton("Go", view, () =>
            {
                select.ConfirmSelection();
                Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(TowerSelect.SelectedTowerScene());
            });
            return select;
        }
    }
}

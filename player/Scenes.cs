using System;
using Beldera.Persist;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The scenes, as the scene files would hold them: each method creates that scene's objects with the game's
    /// components and sets the values the scene holds. Tests use the same methods.
    /// </summary>
    public static partial class Scenes
    {
        public const string Boot = "boot";
        public const string Permanent = "permanent";
        public const string Menu = "menu";
        public const string Tutorial = "tety";

        public static void RegisterAll()
        {
            Engine.RegisterScene(Boot, BuildBoot);
            Engine.RegisterScene(Permanent, BuildPermanent);
            Engine.RegisterScene(Menu, BuildMenu);
            Engine.RegisterScene(Tutorial, BuildTower);
            Engine.RegisterScene(NightTower, BuildTower);
        }

        /// <summary>A new object with the given components, under the parent when one is given.</summary>
        public static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        /// <summary>An inactive object: its components are set up before their Awake runs, as a scene file does.</summary>
        public static GameObject MakeInactive(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A new GUI object (with a RectTransform) and the given components, under the parent.</summary>
        public static RectTransform Ui(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (var c in components) go.AddComponent(c);
            return (RectTransform)go.transform;
        }

        /// <summary>A text; one that the scene gives its words (not one the code fills) is translated, as the scene's texts are.</summary>
        public static TMP_Text Label(string name, Transform parent, string text = "")
        {
            var label = Ui(name, parent, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            label.text = text;
            if (text != "") label.gameObject.AddComponent<RegisterTranslation>();
            return label;
        }

        /// <summary>A button with a child "label"; onClick is wired as the inspector wires it.</summary>
        public static RectTransform UiButton(string name, Transform parent, UnityAction onClick, string label = "")
        {
            var rect = Ui(name, parent, typeof(Image), typeof(Button));
            Label("label", rect, label);
            if (onClick != null) rect.GetComponent<Button>().onClick.AddPersistentListener(onClick);
            return rect;
        }

        static void BuildBoot()
        {
            var go = MakeInactive("GameInitializer", null);
            var init = go.AddComponent<GameInitializer>();
            init.firstLoadScene = Tutorial;
            init.normalScene = Menu;
            go.AddComponent<PermanentLoader>().sceneName = Permanent;
            go.AddComponent<UnityAdsInitializer>();
            go.SetActive(true);
        }

        static void BuildPermanent()
        {
            var root = MakeInactive("PermanentContainer", null);
            root.AddComponent<PermanentContainer>();

            var persist = MakeInactive("PersistData", root.transform);
            var local = persist.AddComponent<DataStoreConnector>();
            var server = AddServerConnector(persist);
            persist.AddComponent<PersistData>().connectors = new Connector[] { local, server };

            var loaderObject = MakeInactive("LevelLoader", root.transform);
            var black = Make("black", loaderObject.transform, typeof(Image)).GetComponent<Image>();
            black.color = Color.black;
            var loader = loaderObject.AddComponent<LevelLoader>();
            loader.black = black;
            loader.fillProgress = Make("progress", loaderObject.transform, typeof(Image)).GetComponent<Image>();

            var language = MakeInactive("LanguageManager", root.transform);
            language.AddComponent<LanguageManager>();
            BuildPermanentB(root.transform);
            AddPermanentC(root.transform);
            AddPermanentD(root.transform);

            root.SetActive(true);
            persist.SetActive(true);
            loaderObject.SetActive(true);
            language.SetActive(true);
        }

        static void BuildMenu()
        {
            var root = Make("Menu", null);
            AddMenuB(root.transform);
            AddMenuC(root.transform);
            AddMenuD(root.transform);
            AddMenuG(root.transform);
            AddMenuH(root.transform);
            AddGuideActionsC(root.transform);
            AddMenuMessages(root.transform);
        }

        static void BuildTower()
        {
            var tower = BuildTowerScene();
            AddTowerG(tower);
            AddTowerH(tower);
        }
    }
}

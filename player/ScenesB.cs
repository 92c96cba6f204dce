using System;
using Confirmator;
using Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Area B's part of the permanent scene, under its root: the dialog window, the popup, the sound effects and
        /// the music, with blank clips standing in for the sounds.
        /// </summary>
        public static void BuildPermanentB(Transform root)
        {
            var dialog = MakeInactive("ConfirmationManager", root);
            var manager = dialog.AddComponent<ConfirmationManager>();
            var connector = dialog.AddComponent<ConfirmationConnector>();
            manager.animationSpeed = 10f;
            manager.overlay = Ui("overlay", dialog.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            manager.window = Ui("window", dialog.transform);
            manager.header = Label("header", manager.window);
            manager.text = Label("text", manager.window);
            manager.cofirm = UiButton("confirm", manager.window, connector.Confirm);
            manager.confirmText = manager.cofirm.GetComponentInChildren<TMP_Text>(true);
            manager.cancel = UiButton("cancel", manager.window, connector.Cancel);
            manager.cancelText = manager.cancel.GetComponentInChildren<TMP_Text>(true);
            manager.ok = UiButton("ok", manager.window, connector.Confirm);
            manager.okText = manager.ok.GetComponentInChildren<TMP_Text>(true);

            var popupObject = MakeInactive("PopupWindow", root);
            var popup = popupObject.AddComponent<PopupWindow>();
            popup.overlay = UiButton("overlay", popupObject.transform, null).GetComponent<Button>();
            popup.window = Ui("window", popupObject.transform, typeof(CanvasGroup));
            popup.window.sizeDelta = new Vector2(600f, 900f);
            popup.headerText = Label("header", popup.window);
            popup.backButton = UiButton("back", popup.window, null).GetComponent<Button>();
            popup.closeButton = UiButton("close", popup.window, null).GetComponent<Button>();
            popup.body = Ui("body", popup.window);
            var scroll = Ui("scroll", popup.window, typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.content = Ui("content", scroll.transform);
            popup.scrollContent = scroll.content;

            var effects = ScriptableObject.CreateInstance<SoundEffectList>();
            effects.list = new[] { EffectB("footStep", 0.2f), EffectB("handStep", 0.2f), EffectB("breath", 1f), EffectB("bonus", 0f),
                EffectB("touchPart", 0.1f), EffectB("debug", 0f) };
            var sound = MakeInactive("SoundEffectPlayer", root);
            sound.AddComponent<SoundEffectPlayer>().setup = effects;

            var tracks = ScriptableObject.CreateInstance<BlendingMusicList>();
            tracks.resourcePaths = new[] { "music/menu", "music/tower", "music/tower2" };
            foreach (var path in tracks.resourcePaths) Engine.RegisterResource(path, ClipB(path, 120f));
            var musicObject = MakeInactive("BlendingMusic", root);
            var music = musicObject.AddComponent<BlendingMusic>();
            music.setup = tracks;
            music.firstAudioClip = Resources.Load<AudioClip>(tracks.resourcePaths[0]);
            music.blendDuration = 1f;
            music.pitchChangeDuration = 1f;
            music.destroyFadeOutDuration = 1f;
            // The permanent scene outlives every scene switch, so the music must not end with its first scene.
            music.useOnlyOnScenesWithSameName = false;

            dialog.SetActive(true);
            popupObject.SetActive(true);
            sound.SetActive(true);
            musicObject.SetActive(true);
        }

        /// <summary>
        /// Area B's part of the menu scene, under its root: the settings panel with the language choice and the size of
        /// the gesture pad (stored under the key the tower's GesturatorScaler reads).
        /// </summary>
        public static void AddMenuB(Transform root)
        {
            var panel = Ui("Settings", root);
            panel.gameObject.SetActive(false);
            var language = Ui("Language", panel, typeof(TMP_Dropdown)).gameObject.AddComponent<LanguageManagerSelectConnector>();
            language.languages = new[] { new LanguageManagerSelectConnector.LangSetup { name = "English", code = "en" }, new LanguageManagerSelectConnector.LangSetup { name = "Czech", code = "cs" } };
            language.dropdown = language.GetComponent<TMP_Dropdown>();
            language.dropdown.onValueChanged.AddPersistentListener(language.setLanguage);
            var size = Ui("PadSize", panel, typeof(Slider)).GetComponent<Slider>();
            size.minValue = 0.5f;
            size.maxValue = 2f;
            var connector = size.gameObject.AddComponent<DataStoreSliderConnector>();
            connector.value = Gesturator.GesturatorScaler.GesutatorSizeKey;
            size.onValueChanged.AddPersistentListener(connector.SetValue);
            panel.gameObject.SetActive(true);
        }

        /// <summary>A blank clip of the given length.</summary>
        public static AudioClip ClipB(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        static SoundEffectSetup EffectB(string key, float minPause)
        {
            return new SoundEffectSetup { key = key, minPause = minPause, multipleClips = new[] { ClipB(key, 0.3f) } };
        }
    }
}

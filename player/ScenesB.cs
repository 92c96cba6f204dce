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
        /// Area B's part of the permanent scene, under its root: the dialog window, the popup and the sound effects, with
        /// blank clips standing in for the sounds.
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
                EffectB("touchPart", 0.1f), EffectB("debug", 0f), EffectB("floor", 0f) };
            effects.list[6].sync = SyncType.anyBeat;
            var sound = MakeInactive("SoundEffectPlayer", root);
            sound.AddComponent<SoundEffectPlayer>().setup = effects;

            dialog.SetActive(true);
            popupObject.SetActive(true);
            sound.SetActive(true);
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

            Engine.RegisterResource("music/menu", ClipB("music/menu", 120f));
            var music = MakeInactive("Music", root).AddComponent<AudioSource>();
            music.clip = Resources.Load<AudioClip>("music/menu");
            music.loop = true;
            music.gameObject.SetActive(true);
        }

        /// <summary>
        /// Area B's part of the tower scene: the music, whose first track is the first scene set's and whose list holds
        /// one track per scene set (it keeps playing through a restart of the tower and fades out on leaving it); its beat
        /// for the synced effects; the runner's steps (its clips' animation events) and the mark
        /// that rises with each completed floor.
        /// </summary>
        public static void AddTowerB(TowerParts t)
        {
            var tracks = ScriptableObject.CreateInstance<BlendingMusicList>();
            tracks.resourcePaths = new[] { "music/tower", "music/tower2", "music/tower3" };
            foreach (var path in tracks.resourcePaths) Engine.RegisterResource(path, ClipB(path, 120f));
            var musicObject = MakeInactive("BlendingMusic", null);
            var music = musicObject.AddComponent<BlendingMusic>();
            music.setup = tracks;
            music.firstAudioClip = Resources.Load<AudioClip>(tracks.resourcePaths[0]);
            music.blendDuration = 1f;
            music.pitchChangeDuration = 1f;
            music.destroyFadeOutDuration = 1f;
            musicObject.SetActive(true);
            // The music blends between its two sources: a beat detector follows each, and the playing one gives the beat.
            foreach (var source in BlendingMusic.Instance.GetComponents<AudioSource>())
                Make("BPMDetector", t.levelObject.transform).AddComponent<BPMDetector>().music = source;

            t.player.AddComponent<SoundEffectHandler>();
            var animator = t.player.GetComponent<Animator>();
            animator.AddEvent(MotionControl.RunState, 0.25f, "Play", "footStep;1");
            animator.AddEvent(MotionControl.RunState, 0.75f, "Play", "footStep;1");
            animator.AddEvent("climb", 0.5f, "Play", "handStep;1");

            var mark = MakeInactive("NextLevel", null);
            var animation = mark.AddComponent<Animation>();
            animation.clip = new AnimationClip { name = "nextLevel", length = 1f };
            var next = mark.AddComponent<NextLevelReached>();
            next.root = t.levelObject.transform;
            next.sound = "floor";
            mark.SetActive(true);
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

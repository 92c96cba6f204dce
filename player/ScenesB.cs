using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.Persist;
using Confirmator;
using Levels;
using Popup;
using Quality;
using SkillVisualiser;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The mixer group of the music, an asset the menu's and the towers' music play through.</summary>
        public static AudioMixerGroup MusicGroupB;
        /// <summary>The sound effects, an asset each scene's effect player plays.</summary>
        public static SoundEffectList EffectsB;

        /// <summary>
        /// Area B's part of the permanent scene, under its root: the dialog window (under the overlay that hides it),
        /// the popup, the sound effects' list, and the mixer of the effects and the music at the stored volumes, with
        /// blank clips standing in for the sounds.
        /// </summary>
        public static void BuildPermanentB(Transform root)
        {
            var dialog = MakeInactive("ConfirmationManager", root);
            var manager = dialog.AddComponent<ConfirmationManager>();
            var connector = dialog.AddComponent<ConfirmationConnector>();
            manager.animationSpeed = 10f;
            manager.overlay = Ui("overlay", dialog.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            manager.window = Ui("window", manager.overlay.transform);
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

            EffectsB = ScriptableObject.CreateInstance<SoundEffectList>();
            EffectsB.list = new[] { EffectB("footStep", 0.2f), EffectB("handStep", 0.2f), EffectB("breath", 1f), EffectB("bonus", 0f),
                EffectB("touchPart", 0.1f), EffectB("debug", 0f), EffectB("floor", 0f) };
            EffectsB.list[6].sync = SyncType.anyBeat;
            var sound = MakeInactive("Volumes", root);

            // The mixer's groups of the music (the menu's and the towers') and the effects, at the volumes stored by the
            // settings.
            var mixer = new AudioMixer();
            MusicGroupB = new AudioMixerGroup { audioMixer = mixer };
            EffectsB.effectMixerGroup = new AudioMixerGroup { audioMixer = mixer };
            foreach (var key in new[] { "musicVolume", "soundVolume" })
            {
                var volume = sound.AddComponent<DataStoreFloatValueSetter>();
                volume.value = key;
                volume.onValueChanged.AddPersistentListener(v => mixer.SetFloat(key, v));
            }

            dialog.SetActive(true);
            popupObject.SetActive(true);
            sound.SetActive(true);
        }

        /// <summary>
        /// Area B's part of the menu scene, under its root: its effect player, the settings panel with the language
        /// choice, the size of the gesture pad (stored under the key the tower's GesturatorScaler reads), the volumes of
        /// the music and the effects (dB, 0 is full; the permanent scene's mixer follows them), the screen's resolution
        /// (kept by its slider, applied by its button) with the size it shows, the graphics quality, and the button that
        /// stops syncing the progress with the server.
        /// </summary>
        public static void AddMenuB(Transform root)
        {
            AddSoundEffectsB(root);
            var panel = Ui("Settings", root);
            panel.gameObject.SetActive(false);
            var language = Ui("Language", panel, typeof(TMP_Dropdown)).gameObject.AddComponent<LanguageManagerSelectConnector>();
            language.languages = new[] { new LanguageManagerSelectConnector.LangSetup { name = "English", code = "en" }, new LanguageManagerSelectConnector.LangSetup { name = "Czech", code = "cs" } };
            language.dropdown = language.GetComponent<TMP_Dropdown>();
            language.dropdown.AddOptions(language.languages.Select(l => l.name).ToList());
            language.dropdown.onValueChanged.AddPersistentListener(language.setLanguage);
            StoredSliderB("PadSize", panel, Gesturator.GesturatorScaler.GesutatorSizeKey, 0.5f, 2f);
            StoredSliderB("MusicVolume", panel, "musicVolume", -80f, 0f);
            StoredSliderB("SoundVolume", panel, "soundVolume", -80f, 0f);

            var resolution = Ui("Resolution", panel, typeof(Slider)).gameObject.AddComponent<ResolutionSetter>();
            resolution.targetDPI = 360f;
            resolution.slider = resolution.GetComponent<Slider>();
            resolution.slider.maxValue = 1080f;
            resolution.slider.minValue = resolution.minResolution;
            resolution.slider.value = 1080f;
            resolution.slider.onValueChanged.AddPersistentListener(resolution.SaveResolution);
            resolution.resolutionViewer = Label("ResolutionViewer", panel);
            UiButton("ApplyResolution", panel, resolution.UpdateBySave, "Apply");

            var quality = Ui("Quality", panel, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            quality.AddOptions(new List<string> { "Low", "Medium", "High" });
            quality.value = QualityManager.Quality - QualityManager.Mode.LOW;
            quality.onValueChanged.AddPersistentListener(i => QualityManager.Quality = QualityManager.Mode.LOW + i);

            var sync = UiButton("StopSync", panel, null, "Stop syncing progress");
            var disabler = sync.gameObject.AddComponent<PlayFabConnectorDisabler>();
            sync.GetComponent<Button>().onClick.AddPersistentListener(() => disabler.SetPlayFabConnectorActive(false));
            panel.gameObject.SetActive(true);

            Engine.RegisterResource("music/menu", ClipB("music/menu", 120f));
            var music = MakeInactive("Music", root).AddComponent<AudioSource>();
            music.clip = Resources.Load<AudioClip>("music/menu");
            music.outputAudioMixerGroup = MusicGroupB;
            music.loop = true;
            music.gameObject.SetActive(true);
        }

        /// <summary>
        /// Area B's part of the tower scene: its effect player; the music, whose first track is the first scene set's
        /// and whose list holds one track per scene set (it keeps playing through a restart of the tower and fades out
        /// on leaving it); its beat for the synced effects; the runner's steps (its clips' animation events) and the
        /// mark that rises with each completed floor.
        /// </summary>
        public static void AddTowerB(TowerParts t)
        {
            var tracks = ScriptableObject.CreateInstance<BlendingMusicList>();
            tracks.resourcePaths = new[] { "music/tower", "music/tower2", "music/tower3" };
            foreach (var path in tracks.resourcePaths) Engine.RegisterResource(path, ClipB(path, 120f));
            var musicObject = MakeInactive("BlendingMusic", null);
            var music = musicObject.AddComponent<BlendingMusic>();
            music.setup = tracks;
            music.mixerGroup = MusicGroupB;
            music.firstAudioClip = Resources.Load<AudioClip>(tracks.resourcePaths[0]);
            music.blendDuration = 1f;
            music.pitchChangeDuration = 1f;
            music.destroyFadeOutDuration = 1f;
            musicObject.SetActive(true);
            // The music blends between its two sources: a beat detector follows each, and the playing one gives the beat.
            foreach (var source in BlendingMusic.Instance.GetComponents<AudioSource>())
                Make("BPMDetector", t.levelObject.transform).AddComponent<BPMDetector>().music = source;

            AddSoundEffectsB(t.levelObject.transform);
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

        // The scene's own effect player: its pauses count from the scene's load, and it starts them afresh.
        static void AddSoundEffectsB(Transform root)
        {
            var sound = MakeInactive("SoundEffectPlayer", root);
            sound.AddComponent<SoundEffectPlayer>().setup = EffectsB;
            sound.SetActive(true);
        }

        // A slider whose value is stored under the key.
        static void StoredSliderB(string name, Transform panel, string key, float min, float max)
        {
            var slider = Ui(name, panel, typeof(Slider)).GetComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            var connector = slider.gameObject.AddComponent<DataStoreSliderConnector>();
            connector.value = key;
            slider.onValueChanged.AddPersistentListener(connector.SetValue);
        }

        /// <summary>
        /// Menu scene, after its other parts: the receiver of the hints a run leaves for the menu. A new gesture or an
        /// affordable trick is highlighted in the trick tree; a bonus that can be upgraded opens the towers with their
        /// upgrade buttons.
        /// </summary>
        public static LevelMessageProccessor AddMenuMessages(Transform root)
        {
            var go = MakeInactive("LevelMessages", root);
            var tree = root.GetComponentInChildren<UISkillVisualiser>(true);
            var menu = root.GetComponentInChildren<MenuOperations>(true);
            var processor = go.AddComponent<LevelMessageProccessor>();
            processor.proccesses = new[] { "GESTURE_UNLOCKED", "TRICK_AVAILABLE", "BONUS_UPDATE" }.Select(m => new MessageProccess { message = m }).ToArray();
            processor.proccesses[0].onReceived.AddPersistentListener(tree.HighlightGesture);
            processor.proccesses[1].onReceived.AddPersistentListener(tree.HighlightGesture);
            processor.proccesses[2].onReceived.AddPersistentListener(v => menu.InvokeOperation(MenuOperation.TowerShow));
            go.SetActive(true);
            return processor;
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

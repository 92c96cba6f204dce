// Stand-in for UnityEngine's audio (AudioSource, AudioClip, AudioListener, AudioMixer): property bags with no output;
// a playing source advances its time. A source that plays a clip prints it ("[audio] music/tower"). Written from the
// game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Channels = 1, m_Frequency = 44100;
        AudioClip() { }
        public int samples => m_Samples;
        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f, pitch = 1f, spatialBlend, time;
        public bool loop, mute, playOnAwake = true;
        bool paused;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; paused = false; if (clip != null) Console.WriteLine("[audio] " + clip.name); }
        public void Stop() { isPlaying = false; paused = false; time = 0f; }
        /// <summary>
        /// isPlaying stays true while paused here, whereas Unity's AudioSource reports false after
        /// Pause.
        /// </summary>
        public void Pause() { paused = true; }

        void OnEnable() { if (playOnAwake && clip != null && !isPlaying) Play(); }
        void OnDisable() { isPlaying = false; }
        void Update()
        {
            if (!isPlaying || paused || clip == null || clip.length <= 0f) return;
            time += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (time < clip.length) return;
            if (loop) time %= clip.length;
            else Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
        /// <summary>
        /// The buffer is always filled with zeros, whereas Unity returns the samples currently
        /// being played.
        /// </summary>
        public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is always returned, whereas Unity's mixer returns false for
        /// a parameter that is not exposed.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}

// Stand-in for UnityEngine's legacy Animation, AnimationState and AnimationClip: states keep time and speed,
// playing states advance each frame and stop at their end. Nothing is sampled. Written from the game's calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
        public float length { get; set; }
        public bool legacy { get; set; } = true;
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        public bool playAutomatically = true;
        Dictionary<string, AnimationState> statesByName;
        readonly Queue<string> queued = new Queue<string>();

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (statesByName == null)
                {
                    statesByName = new Dictionary<string, AnimationState>();
                    foreach (var c in m_Clips) statesByName[c.name] = new AnimationState { clip = c, name = c.name };
                }
                return statesByName;
            }
        }

        public AnimationClip clip
        {
            get => m_Clip;
            set { m_Clip = value; if (value != null && !States.ContainsKey(value.name)) AddClip(value, value.name); }
        }
        public AnimationState this[string name] => name != null && States.TryGetValue(name, out var s) ? s : null;
        public bool isPlaying => States.Values.Any(s => s.enabled);
        public IEnumerator GetEnumerator() => States.Values.ToList().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.RemoveAll(c => c.name == newName);
            if (clip.name != newName) clip = new AnimationClip { name = newName, length = clip.length, legacy = clip.legacy };
            m_Clips.Add(clip);
            States[newName] = new AnimationState { clip = clip, name = newName };
        }

        public bool Play() => m_Clip != null && Play(m_Clip.name);
        public bool Play(string animation)
        {
            queued.Clear();
            return Run(animation);
        }
        bool Run(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in States.Values) s.enabled = s == state;
            return true;
        }
        public AnimationState PlayQueued(string animation)
        {
            var state = this[animation];
            if (state == null) return null;
            if (isPlaying) queued.Enqueue(animation);
            else Play(animation);
            return state;
        }
        public void Stop() { foreach (var s in States.Values) { s.enabled = false; s.time = 0f; } queued.Clear(); }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }

        void OnEnable() { if (playAutomatically) Play(); }
        void Update()
        {
            foreach (var s in States.Values.Where(s => s.enabled).ToList())
            {
                s.time += Time.deltaTime * s.speed;
                // Every state plays once because this stub has no wrap mode, so a state that
                // reaches its end is disabled and rewound even where Unity would loop it.
                if (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            if (!isPlaying && queued.Count > 0) Run(queued.Dequeue());
        }
    }
}

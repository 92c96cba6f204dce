// Stand-in for UnityEngine's Animator: a parameter store (by name or hash) and a current state that Play and
// CrossFade set, with normalizedTime advancing with time; state machine behaviours run on the state the host attached
// them to (OnStateEnter on entry, OnStateUpdate each frame, OnStateExit on leaving), and the animation events the host
// put on a state's clip call their function on the object's components. No root motion, no blending.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones { Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand }

    public struct MatchTargetWeightMask
    {
        public Vector3 positionXYZWeight;
        public float rotationWeight;
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time, stateLength, stateSpeed;
        internal bool looping;
        public int shortNameHash { get { return hash; } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + Animator.NameOf(hash)); } }
        public int nameHash { get { return fullPathHash; } }
        public float normalizedTime { get { return stateLength > 0f ? time / stateLength : 0f; } }
        public float length { get { return stateLength; } }
        public float speed { get { return stateSpeed; } }
        public bool loop { get { return looping; } }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }


    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, float> lengths = new Dictionary<int, float>();
        readonly Dictionary<int, List<StateMachineBehaviour>> behaviours = new Dictionary<int, List<StateMachineBehaviour>>();
        readonly Dictionary<int, Transform> bones = new Dictionary<int, Transform>();
        readonly Dictionary<int, List<(float time, string function, string parameter)>> events = new Dictionary<int, List<(float, string, string)>>();
        AnimatorStateInfo current;
        bool hasState;
        float transitionLeft;

        public float speed { get; set; } = 1f;
        public bool isMatchingTarget { get; private set; }
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }

        /// <summary>
        /// The result of this method's own string hash need not equal Unity's value for the same
        /// name, so hashes should come from this method rather than from constants. Each name is
        /// also recorded for NameOf.
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                lock (names) names[(int)h] = name;
                return (int)h;
            }
        }
        internal static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : hash.ToString(); }

        // Parameters
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// A trigger stays set until ResetTrigger and never changes the state, because this stub
        /// has no transitions: only Play and CrossFade move it, whereas Unity consumes a trigger
        /// when a transition uses it.
        /// </summary>
        public void SetTrigger(int id) { parameters[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters[id] = false; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return parameters.TryGetValue(id, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return parameters.TryGetValue(id, out var v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        /// <summary>
        /// The damping arguments are ignored, so the value is set at once rather than smoothed.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return parameters.TryGetValue(id, out var v) && v is float f ? f : 0f; }

        // States
        public void SetStateLength(string state, float seconds) { lengths[StringToHash(state)] = seconds; }
        public void AddBehaviour(string state, StateMachineBehaviour behaviour)
        {
            int h = StringToHash(state);
            if (!behaviours.TryGetValue(h, out var list)) behaviours[h] = list = new List<StateMachineBehaviour>();
            list.Add(behaviour);
        }
        /// <summary>An animation event of the state's clip, as the clip asset holds it: each time the state passes that normalized time (within a loop), the function is called with the parameter.</summary>
        public void AddEvent(string state, float normalizedTime, string function, string parameter)
        {
            int h = StringToHash(state);
            if (!events.TryGetValue(h, out var list)) events[h] = list = new List<(float, string, string)>();
            list.Add((normalizedTime, function, parameter));
        }
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return behaviours.Values.SelectMany(l => l).OfType<T>().FirstOrDefault(); }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return behaviours.Values.SelectMany(l => l).OfType<T>().ToArray(); }
        public void SetBoneTransform(HumanBodyBones bone, Transform t) { bones[(int)bone] = t; }
        /// <summary>
        /// A bone that was never set returns this object's own transform, whereas Unity returns
        /// null for an unmapped bone or a non-humanoid rig.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones bone) { return bones.TryGetValue((int)bone, out var t) ? t : transform; }

        /// <summary>
        /// Calling this on the current state restarts it from zero and runs its exit and enter
        /// callbacks; in Unity, Play without a normalized time leaves a state that is already
        /// playing where it is.
        /// </summary>
        public void Play(string state) { Play(StringToHash(state), 0, 0f); }
        public void Play(string state, int layer) { Play(StringToHash(state), layer, 0f); }
        public void Play(string state, int layer, float normalizedTime) { Play(StringToHash(state), layer, normalizedTime); }
        public void Play(int hash) { Play(hash, 0, 0f); }
        public void Play(int hash, int layer) { Play(hash, layer, 0f); }
        /// <summary>
        /// The layer is ignored, since everything runs on one layer.
        /// </summary>
        public void Play(int hash, int layer, float normalizedTime) { Enter(hash, normalizedTime, 0f); }
        public void CrossFade(string state, float duration) { CrossFade(StringToHash(state), duration, 0, 0f); }
        public void CrossFade(int hash, float duration) { CrossFade(hash, duration, 0, 0f); }
        public void CrossFade(string state, float duration, int layer) { CrossFade(StringToHash(state), duration, layer, 0f); }
        public void CrossFade(int hash, float duration, int layer) { CrossFade(hash, duration, layer, 0f); }
        public void CrossFade(string state, float duration, int layer, float normalizedTime) { CrossFade(StringToHash(state), duration, layer, normalizedTime); }
        public void CrossFade(int hash, float duration, int layer, float normalizedTime)
        {
            // The old state exits and the new one enters at once. Unity keeps both states during
            // the fade and exits the old one when the fade ends; here the remaining time only
            // feeds IsInTransition.
            Enter(hash, normalizedTime, duration * Length(hash));
        }

        /// <summary>
        /// A state with no SetStateLength lasts 1 second, so CrossFade(state, 0.25f) on it gives a
        /// transition of 0.25 seconds.
        /// </summary>
        float Length(int hash) { return lengths.TryGetValue(hash, out var l) ? l : 1f; }
        void Enter(int hash, float normalizedTime, float transition)
        {
            if (hasState) Notify(current.hash, (b, info) => b.OnStateExit(this, info, 0));
            hasState = true;
            // Every state loops and has speed 1 here, whereas Unity takes these from the state and
            // its clip.
            current = new AnimatorStateInfo { hash = hash, stateLength = Length(hash), stateSpeed = 1f, time = normalizedTime * Length(hash), looping = true };
            transitionLeft = transition;
            Notify(hash, (b, info) => b.OnStateEnter(this, info, 0));
        }
        void Notify(int hash, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            if (!behaviours.TryGetValue(hash, out var list)) return;
            foreach (var b in list.ToList())
            {
                try { call(b, current); } catch (Exception e) { Debug.LogException(e); }
            }
        }
        internal void Advance(float dt)
        {
            if (!hasState) return;
            float step = dt * speed;
            float before = current.normalizedTime;
            current.time += step;
            if (events.TryGetValue(current.hash, out var list))
                foreach (var e in list.ToList())
                    if (Mathf.Floor(current.normalizedTime - e.time) > Mathf.Floor(before - e.time))
                        foreach (var c in gameObject.GetComponents<Component>()) Engine.Send(c, e.function, e.parameter);
            transitionLeft = Math.Max(0f, transitionLeft - step);
            Notify(current.hash, (b, info) => b.OnStateUpdate(this, info, 0));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return current; }
        public bool IsInTransition(int layer) { return transitionLeft > 0f; }
        public int layerCount { get { return 1; } }

        // Target matching and IK: kept as values, nothing moves.
        public void MatchTarget(Vector3 position, Quaternion rotation, AvatarTarget target, MatchTargetWeightMask mask, float start) { isMatchingTarget = true; }
        public void MatchTarget(Vector3 position, Quaternion rotation, AvatarTarget target, MatchTargetWeightMask mask, float start, float end) { isMatchingTarget = true; }
        public void InterruptMatchTarget() { isMatchingTarget = false; }
        public void InterruptMatchTarget(bool completeMatch) { isMatchingTarget = false; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float weight) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float weight) { }
        public void Update(float deltaTime) { Advance(deltaTime); }
    }

    static class AnimatorHost
    {
        internal static void UpdateAll(float dt)
        {
            foreach (var a in Object.FindObjectsOfType<Animator>())
                if (a.enabled) a.Advance(dt);
        }
    }
}

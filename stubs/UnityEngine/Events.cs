// Stand-in for UnityEngine.Events (UnityEvent and UnityAction), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Persistent listeners stand in for the ones a scene file wires in the inspector: the host
    // adds them with AddPersistentListener, and only they count in GetPersistentEventCount.
    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract int GetPersistentEventCount();
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public abstract class UnityEventBase<TCall> : UnityEventBase where TCall : Delegate
    {
        [SerializeField] List<TCall> persistent = new List<TCall>();
        readonly List<TCall> calls = new List<TCall>();

        public void AddListener(TCall call) { calls.Add(call); }
        public void RemoveListener(TCall call) { calls.Remove(call); }
        public override void RemoveAllListeners() { calls.Clear(); }
        public void AddPersistentListener(TCall call) { persistent.Add(call); }
        public override int GetPersistentEventCount() { return persistent.Count; }

        protected List<TCall> Snapshot()
        {
            var all = new List<TCall>(persistent);
            all.AddRange(calls);
            return all;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Snapshot()) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Snapshot()) call(arg0);
        }
    }
}

// The engine's loop, as a plain stand-in: the host (player/, tests/) resets it, registers scenes and resources, and
// steps frames of a fixed length. Each frame: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate,
// end-of-frame coroutines, then the destroy queue. Messages are found by name at any access level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Frame passes this fixed length to Time.BeginFrame on every frame, so each step covers
        /// the same time, whereas Unity's frame length follows the real time elapsed between
        /// frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<Action> mainThreadQueue = new List<Action>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;
        internal static string CurrentSceneName = "";
        public static bool QuitRequested { get; internal set; }

        /// <summary>A fresh engine: no objects, no scenes, time at zero, PlayerPrefs and the input cleared.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) go.destroyed = true;
            foreach (var go in objects) foreach (var c in go.components) c.destroyed = true;
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); startQueue.Clear();
            lock (mainThreadQueue) mainThreadQueue.Clear();
            scenes.Clear(); resources.Clear();
            SceneManagement.SceneManager.ResetEvents();
            Application.ResetState();
            Time.ResetClock();
            Input.ResetState();
            PlayerPrefs.Reload();
            fixedAccumulator = 0f;
            // Random is seeded with 0 on every reset, so random sequences repeat from run to run,
            // whereas Unity seeds it differently each time the player starts.
            Random.InitState(0);
            Advertisements.Advertisement.ResetForTests();
            Analytics.Analytics.userIds.Clear();
            Purchasing.UnityPurchasing.ResetForTests();
            CurrentSceneName = "";
            QuitRequested = false;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static bool HasScene(string name) { return scenes.ContainsKey(name); }
        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
        internal static bool buildingPrefab;
        /// <summary>Builds an object that stays outside every scene, as a prefab asset does, and registers it as a resource.</summary>
        public static GameObject CreatePrefab(string path, Action<GameObject> build)
        {
            buildingPrefab = true;
            try
            {
                var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build(root);
                RegisterResource(path, root);
                return root;
            }
            finally { buildingPrefab = false; }
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }
        /// <summary>Runs frames for the given unscaled time.</summary>
        public static void Run(float seconds) { Step(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime))); }
        /// <summary>Runs frames until the condition holds or the time is up; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10f)
        {
            int frames = Mathf.RoundToInt(maxSeconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        static void Frame()
        {
            SceneManagement.SceneManager.ProcessPending();
            Time.BeginFrame(FrameTime);
            RunMainThreadQueue();
            foreach (var c in startQueue.ToList())
            {
                if (c.destroyed || !Runnable(c)) continue;
                startQueue.Remove(c);
                Send(c, "Start");
            }
            fixedAccumulator += Time.deltaTime;
            Time.inFixed = true;
            // Unity caps the time one frame may add, through Time.maximumDeltaTime; this loop runs
            // as many fixed steps as the accumulated time allows.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.inFixed = false;
            Broadcast("Update");
            AnimatorHost.UpdateAll(Time.deltaTime);
            ResumeCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        static bool Runnable(Component c)
        {
            return !c.destroyed && c.go != null && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        static void Broadcast(string message)
        {
            foreach (var go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToList())
                    if (c is Behaviour && c.awoken && Runnable(c) && !startQueue.Contains(c)) Send(c, message);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args = 0)
        {
            var key = (type, name + args);
            if (methodCache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.ContainsGenericParameters);
                if (m != null) { found = m; break; }
            }
            methodCache[key] = found;
            return found;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        internal static void Send(Component c, string message, params object[] args) { Call(c, message, args); }

        /// <summary>Tells every active component of a focus, pause or quit, as the device would.</summary>
        public static void SendApplicationMessage(string message, params object[] args)
        {
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) if (Runnable(c)) Send(c, message, args);
        }

        internal static void Init(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour) startQueue.Add(c);
            Send(c, "Awake");
            if (!c.destroyed && c is Behaviour b && b.enabled && c.go.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static List<(GameObject, bool)> ActiveSnapshot(GameObject root)
        {
            return root.transform.SelfAndDescendants().Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
        }
        internal static void ApplyActivation(List<(GameObject, bool)> before)
        {
            foreach (var (go, was) in before)
            {
                if (go.destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == was) continue;
                foreach (var c in go.components.ToList())
                {
                    if (now)
                    {
                        if (!c.awoken) Awaken(c);
                        else if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
                    }
                    else if (c.awoken && c is Behaviour b && b.enabled) Send(c, "OnDisable");
                }
                if (!now) coroutines.RemoveAll(co => co.owner.go == go);
            }
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToList())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }
        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList()) DestroyOne(t.gameObject);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.go); return; }
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
                Call(obj, "OnDisable");
                Call(obj, "OnDestroy");
            }
        }
        static void DestroyOne(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToList())
            {
                if (c.awoken && active && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            }
            foreach (var c in go.components.ToList()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken && c.go.activeInHierarchy && c is Behaviour b && b.enabled && !c.go.destroyed) Send(c, "OnDisable");
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            startQueue.Remove(c);
            coroutines.RemoveAll(co => co.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        /// <summary>Unloads every object of the scenes that are not kept (LoadSceneMode.Single).</summary>
        internal static void UnloadAllBut(params string[] keep)
        {
            foreach (var go in objects.Where(o => o.transform.parent == null && !keep.Contains(o.sceneName)).ToList()) DestroyNow(go);
        }
        internal static void BuildScene(string name)
        {
            var previous = CurrentSceneName;
            CurrentSceneName = name;
            try { scenes[name](); }
            finally { CurrentSceneName = previous; }
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !coroutines.Contains(co)) continue;
                if (endOfFrame != co.waitingEndOfFrame) continue;
                if (co.startedFrame == Time.frameCount && !endOfFrame) continue;
                if (co.wait != null && co.wait()) continue;
                co.wait = null;
                co.waitingEndOfFrame = false;
                Advance(co);
            }
        }
        static void Advance(Coroutine co)
        {
            co.startedFrame = Time.frameCount;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                if (y is WaitForEndOfFrame) co.waitingEndOfFrame = true;
                else if (y is YieldInstruction yi) co.wait = yi.KeepWaiting();
                else if (y is CustomYieldInstruction cy) co.wait = () => cy.keepWaiting;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        // Invoke
        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; }
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (!invokes.Contains(i) || i.at > Time.time) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner.isActiveAndEnabled || i.repeat <= 0f) Call(i.owner, i.method);
            }
        }
        /// <summary>Runs an action after the given scaled time (used by Destroy with a delay).</summary>
        internal static void Later(float delay, Action action)
        {
            var holder = new GameObject("~later") { hideFlags = HideFlags.HideAndDontSave };
            holder.SetScene(DontDestroyScene);
            var runner = holder.AddComponent<LaterRunner>();
            runner.StartCoroutine(LaterRoutine(delay, action, holder));
        }
        static IEnumerator LaterRoutine(float delay, Action action, GameObject holder)
        {
            yield return new WaitForSeconds(delay);
            action();
            DestroyNow(holder);
        }
        class LaterRunner : MonoBehaviour { }

        /// <summary>Queues an action for the main thread (worker threads use it to hand results back).</summary>
        public static void RunOnMainThread(Action action) { lock (mainThreadQueue) mainThreadQueue.Add(action); }
        static void RunMainThreadQueue()
        {
            Action[] actions;
            lock (mainThreadQueue) { actions = mainThreadQueue.ToArray(); mainThreadQueue.Clear(); }
            foreach (var a in actions)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Instantiate
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays = false)
        {
            if (original is GameObject go) return CloneHierarchy(go, parent, worldPositionStays);
            if (original is Component c)
            {
                var copy = CloneHierarchy(c.go, parent, worldPositionStays);
                return copy.components[c.go.components.IndexOf(c)];
            }
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, clone, new Dictionary<Object, Object>(), typeof(Object));
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject so) Init(so);
            return clone;
        }

        // The copy goes under its parent before it is activated, so it wakes there (or not, under an inactive parent).
        static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            var copyRoot = CreateCopies(original, map);
            copyRoot.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc)
                {
                    CopyFields(oc, pair.Value, map, typeof(Component));
                    if (oc is Transform ot)
                    {
                        var ct = (Transform)pair.Value;
                        ct.localPosition = ot.localPosition; ct.localRotation = ot.localRotation; ct.localScale = ot.localScale;
                        if (ot is RectTransform orect && ct is RectTransform crect)
                        {
                            crect.anchorMin = orect.anchorMin; crect.anchorMax = orect.anchorMax; crect.pivot = orect.pivot; crect.sizeDelta = orect.sizeDelta;
                        }
                    }
                }
            copyRoot.transform.localPosition = original.transform.position;
            copyRoot.transform.localRotation = original.transform.rotation;
            bool wanted = original.activeSelf;
            copyRoot.SetActiveRaw(false);
            if (parent != null) copyRoot.transform.SetParent(parent, worldPositionStays);
            copyRoot.SetActive(wanted);
            return copyRoot;
        }
        static GameObject CreateCopies(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform is RectTransform) { layer = original.layer, tag = original.tag };
            copy.SetActiveRaw(false);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1))
            {
                if (c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform)
            {
                var childCopy = CreateCopies(child.gameObject, map);
                childCopy.transform.SetParentRaw(copy.transform);
                childCopy.SetActiveRaw(child.gameObject.activeSelf);
            }
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type stopAt)
        {
            for (var t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            if (from is Behaviour fb && to is Behaviour tb) tb.SetEnabledRaw(fb.enabled);
        }
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsPublic) return true;
            if (f.Name.EndsWith("k__BackingField")) return f.DeclaringType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(p => f.Name == "<" + p.Name + ">k__BackingField" && p.IsDefined(typeof(SerializeField), true));
            return f.IsDefined(typeof(SerializeField), true);
        }
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = v.GetType();
            // Unity does not serialize plain delegate fields, so its clones keep whatever their
            // constructor set there; this copy carries the original's delegate over instead.
            if (v is Delegate d)
            {
                // A listener wired in the inspector on an object of the copied hierarchy calls the copy.
                return d.Target is Object target && map.TryGetValue(target, out var copyTarget) && d.GetInvocationList().Length == 1
                    ? Delegate.CreateDelegate(type, copyTarget, d.Method) : v;
            }
            if (type.IsPrimitive || type.IsEnum || v is string) return v;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is IDictionary) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null || type.IsValueType)
            {
                if (type.IsValueType && type.Namespace == "UnityEngine") return v;
                var copy = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
                CopyFields(v, copy, map, typeof(object));
                return copy;
            }
            // Any other value, such as a dictionary or an object of a class without
            // [Serializable], is shared by reference with the original; Unity does not serialize
            // such fields, so its clone would hold the value its own constructor gave.
            return v;
        }
    }
}

// Stand-in for UnityEngine.SceneManagement: scenes are registered by the host (a method that creates the scene's
// objects stands in for the scene file). Loads happen at the start of the next frame; Single unloads what is not
// DontDestroyOnLoad, Additive keeps it; LoadSceneAsync stops at 0.9 while allowSceneActivation is false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
        public bool IsValid() { return !string.IsNullOrEmpty(sceneName); }
        public bool isLoaded { get { return SceneManager.loaded.Contains(sceneName); } }
        /// <summary>
        /// Always -1 in this stub; Unity gives the scene's index in the build settings, and -1 only
        /// for a scene loaded from an AssetBundle.
        /// </summary>
        public int buildIndex { get { return -1; } }
        public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
        public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return sceneName == null ? 0 : sceneName.GetHashCode(); }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        internal static readonly List<string> loaded = new List<string>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static string active = "";

        public static int sceneCount { get { return loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(active); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName)) return;
            pending.Add((sceneName, mode, null));
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName)) return null;
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }
        static bool Check(string sceneName)
        {
            if (Engine.HasScene(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        /// <summary>Loads a scene now (the host's first scene).</summary>
        public static void LoadNow(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToList()) sceneUnloaded?.Invoke(new Scene(s));
                loaded.Clear();
                Engine.UnloadAllBut(Engine.DontDestroyScene);
            }
            loaded.Add(sceneName);
            // A scene loaded in single mode is the active one while its objects wake.
            var old = active;
            if (mode == LoadSceneMode.Single || string.IsNullOrEmpty(active)) active = sceneName;
            Engine.BuildScene(sceneName);
            Time.LevelLoaded();
            sceneLoaded?.Invoke(new Scene(sceneName), mode);
            if (old != active) activeSceneChanged?.Invoke(new Scene(old), new Scene(active));
        }

        internal static void ProcessPending()
        {
            foreach (var p in pending.ToList())
            {
                if (p.op != null)
                {
                    // An async load jumps straight to 0.9 on its first pass and loads on a later
                    // pass at the earliest, with no values in between; Unity's progress rises
                    // gradually while the scene data loads.
                    if (p.op.progress < 0.9f) { p.op.progress = 0.9f; continue; }
                    if (!p.op.allowSceneActivation) continue;
                }
                pending.Remove(p);
                LoadNow(p.name, p.mode);
                if (p.op != null) p.op.Finish();
            }
        }
        internal static void ResetEvents()
        {
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            loaded.Clear(); pending.Clear(); active = "";
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction
    {
        internal virtual Func<bool> KeepWaiting() { return null; }
    }
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
        internal override Func<bool> KeepWaiting() { float until = Time.time + seconds; return () => Time.time < until - 1e-5f; }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until - 1e-5f; } }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal Func<bool> wait;
        internal bool waitingEndOfFrame, done;
        internal int startedFrame;
        internal override Func<bool> KeepWaiting() { return () => !done; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Stored but never read here; Unity uses priority to order queued asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
        internal override Func<bool> KeepWaiting() { return () => !isDone; }
    }
}

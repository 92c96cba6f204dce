// Stand-ins for UnityEngine's Time, Application, Debug (with its logger), Screen, SystemInfo and Input:
// values the host sets, a fixed frame clock, and logs printed and raised through logMessageReceived.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        internal static bool inFixed;
        static float frameDelta;
        static float levelLoadTime;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta * scale; } }
        public static float unscaledDeltaTime { get { return frameDelta; } }
        /// <summary>
        /// This returns deltaTime unchanged, while Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        /// <summary>
        /// This is the same as time here, while Unity's fixedTime moves in fixedDeltaTime steps,
        /// once per fixed update.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This advances only when a frame begins, so it holds still within a frame, while Unity
        /// reads a real clock that keeps moving between calls.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameDelta = dt;
            frameCount++;
            time += dt * scale;
            unscaledTime += dt;
        }
        internal static void LevelLoaded() { levelLoadTime = time; }
        internal static void ResetClock()
        {
            scale = 1f; fixedDeltaTime = 0.02f; frameDelta = 0f; time = 0f; unscaledTime = 0f; frameCount = 0; levelLoadTime = 0f; inFixed = false;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.game.app";
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every URL the game asked to open, in order (the host prints them).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url) { OpenedUrls.Add(url); Console.WriteLine("[open url] " + url); }
        /// <summary>
        /// The body is empty and nothing is called, while Unity calls the named JavaScript function
        /// in a browser build.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }
        public static void Quit()
        {
            Engine.SendApplicationMessage("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
        internal static void Raise(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
        internal static void ResetState() { logMessageReceived = null; OpenedUrls.Clear(); internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }
    public interface ILogger : ILogHandler
    {
        void Log(object message);
        void Log(LogType logType, object message);
        void LogFormat(LogType logType, string format, params object[] args);
    }

    public class Logger : ILogger
    {
        public void Log(object message) { Log(LogType.Log, message); }
        public void Log(LogType logType, object message) { Debug.Write(logType, message == null ? "Null" : message.ToString()); }
        public void LogFormat(LogType logType, string format, params object[] args) { Debug.Write(logType, string.Format(format, args)); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { LogFormat(logType, format, args); }
        public void LogException(Exception exception, Object context) { Debug.Write(LogType.Exception, exception.ToString()); }
    }

    public static class Debug
    {
        public static readonly ILogger unityLogger = new Logger();
        public static bool isDebugBuild { get; set; } = true;
        /// <summary>When false, the log is only raised, not printed (tests keep their output short).</summary>
        public static bool PrintToConsole { get; set; } = true;

        internal static void Write(LogType type, string message)
        {
            if (PrintToConsole) Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
            // The stack trace passed on is always empty, while Unity passes the stack trace of the
            // log call.
            Application.Raise(message, "", type);
        }
        public static void Log(object message) { unityLogger.Log(LogType.Log, message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Log, format, args); }
        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Warning, format, args); }
        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Error, format, args); }
        public static void LogException(Exception exception) { unityLogger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        /// <summary>
        /// refreshRate is always 60 here, while Unity reports the display's own rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int w, int h, bool full) { SetResolution(w, h, full, 0); }
        /// <summary>
        /// full and preferredRefreshRate are ignored here and only width and height change, while
        /// Unity also applies the fullscreen mode and refresh rate where the platform allows.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { width = w; height = h; }
    }

    public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Vulkan = 21, Null = 4 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "device-0001";
        public static string deviceName { get; set; } = "host";
        public static string deviceModel { get; set; } = "stand-in";
        public static GraphicsDeviceType graphicsDeviceType { get; set; } = GraphicsDeviceType.Null;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3];
        static readonly List<Touch> touches = new List<Touch>();
        public static Vector3 mousePosition { get; set; }
        public static string inputString { get; set; } = "";
        public static bool touchSupported { get { return true; } }
        /// <summary>
        /// Nothing in this stub adds touches, so touchCount stays 0 and GetTouch throws for any
        /// index, while Unity reports the touches on the screen.
        /// </summary>
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// Only button 0 is ever set, through SetMouse, so buttons 1 and 2 always read false, while
        /// Unity tracks the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return mouse[button]; }

        // What the host's input device says for the coming frame.
        public static void PressKey(KeyCode key) { held.Add(key); down.Add(key); }
        public static void ReleaseKey(KeyCode key) { held.Remove(key); up.Add(key); }
        public static void SetMouse(Vector3 position, bool pressed)
        {
            // The left button going down or up is also the key Mouse0 going down or up.
            if (pressed && !mouse[0]) down.Add(KeyCode.Mouse0);
            if (!pressed && mouse[0]) up.Add(KeyCode.Mouse0);
            mouse[0] = pressed;
            mousePosition = position;
        }
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            inputString = "";
        }
        internal static void ResetState()
        {
            held.Clear(); down.Clear(); up.Clear(); touches.Clear();
            for (int i = 0; i < 3; i++) mouse[i] = false;
            mousePosition = Vector3.zero; inputString = "";
        }
    }
}

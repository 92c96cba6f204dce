/*
 * A settings asset that gates logging calls and forwards the allowed ones to Unity's default
 * logger. Instance loads the asset named loggerSettings from Resources on first use, or creates a
 * blank one and logs an error, then builds per-type lookup sets from perScriptMessageEnable. The
 * static log, warning and error methods, plain and Format, each check a gate on Instance. The
 * generic versions prefix the message with the type name between # marks. Error calls always pass,
 * while generic warnings need a debug build, globalAllow and the type in the warning set.
 */
using UnityEngine;
using AdvancedInspector;
using System.Collections.Generic;
using System;

namespace PridaVia
{
    [CreateAssetMenu(fileName = "loggerSettings", menuName = "Beldera/Logger settings")]
    public class CLogger : ScriptableObject, IDataChanged, ILogHandler
    {
        [Serializable]
        public class Setting : IEquatable<Setting>
        {
            [SerializeField]
            [HideInInspector]
            [Expandable(false)]
            public SerializableSystemType type;

            public bool log;
            public bool error;
            public bool warning;

            public Setting(Type type, bool log, bool warning, bool error) {
                this.type = new SerializableSystemType(type);
                this.log = log;
                this.error = error;
                this.warning = warning;
            }

            public override string ToString() {
                return type == null ? "error" : type.ToString();
            }

            public bool Equals(Setting other)
            {
                return type == other.type;
            }

            public bool typeToValue(LogType lt) {
                switch (lt) {
                    case LogType.Log:
                        return log;
                    case LogType.Warning:
                        return warning;
                    // Any value other than Log and Warning, which here means Error, maps to the
                    // error flag.
                    default:
                        return error;
                }
            }
        }

        /// <summary>
        /// A separate enum from UnityEngine.LogType, which is the type used when forwarding.
        /// </summary>
        public enum LogType {Log, Warning, Error}

        [HideInInspector]
        public HashSet<Type> allowedLog;
        [HideInInspector]
        public HashSet<Type> allowedError;
        [HideInInspector]
        public HashSet<Type> allowedWargning;
        /// <summary>
        /// Contains every configured type, whatever its flags.
        /// </summary>
        [HideInInspector]
        public HashSet<Type> all;
        [SerializeField] public List<Setting> perScriptMessageEnable = new List<Setting>();

        /// <summary>
        /// Used as the flags for addNew, and also as the gates for the non-generic Log and Warning
        /// calls.
        /// </summary>
        public bool defaultLogValueForNew = false;
        public bool defaultWarningValueForNew = true;
        public bool defaultErrorValueForNew = true;

        public bool globalAllow = true;
        public bool CLoggerMessages;

        public void buildHashTables() {
            // All four sets are recreated from scratch, so call this after changing
            // perScriptMessageEnable; a type listed twice is added once.
            allowedLog = new HashSet<Type>();
            allowedWargning = new HashSet<Type>();
            allowedError = new HashSet<Type>();
            all = new HashSet<Type>();

            foreach (var setting in perScriptMessageEnable)
            {
                if (setting.log) { allowedLog.Add(setting.type.SystemType); }
                if (setting.warning) { allowedWargning.Add(setting.type.SystemType); }
                if (setting.error) { allowedError.Add(setting.type.SystemType); }
                all.Add(setting.type.SystemType);
            }
        }

        public event GenericEventHandler OnDataChanged;

        private static CLogger _instance;
        /// <summary>
        /// Captured once in a static field; all output goes through it.
        /// </summary>
        static ILogger logger = Debug.unityLogger;

        public static CLogger Instance {
            get {
                if(_instance == null)
                {
                    // Loaded lazily on first access. The fallback instance has an empty settings
                    // list, so generic warnings stay off.
                    _instance = Resources.Load<CLogger>("loggerSettings");

                    if(_instance == null)
                    {
                        _instance = CreateInstance<CLogger>();
                        Debug.LogError("Missing Logger settings");
                        _instance.buildHashTables();
                    }
                    else
                    {
                        _instance.buildHashTables();
                    }

                    return _instance;
                }
                else
                {
                    return _instance;
                }
                
            }
        }

        public bool typeToValueDefault(LogType lt) {
            switch (lt) {
                case LogType.Log:
                    return defaultLogValueForNew;
                case LogType.Warning:
                    return defaultWarningValueForNew;
                default:
                    return defaultErrorValueForNew;
            }
        }

        public void addNew(Type t) {
            // Adds a setting with the current defaults and rebuilds the sets; it does not check
            // whether the type is already listed.
            perScriptMessageEnable.Add(new Setting(t, defaultLogValueForNew, defaultWarningValueForNew, defaultErrorValueForNew));
            buildHashTables();
        }

        /// <summary>
        /// The generic log gate ignores the type's settings and passes in any debug build while
        /// globalAllow is set.
        /// </summary>
        public bool debugModeLog<T>() => Debug.isDebugBuild && globalAllow;

        /// <summary>
        /// The plain gate ignores the build type but requires defaultLogValueForNew, which defaults
        /// to false, so plain Log and LogFormat stay silent unless it is enabled.
        /// </summary>
        public bool debugModeLog() => globalAllow && defaultLogValueForNew;

        public bool debugModeWarning()
        {
            return globalAllow && defaultWarningValueForNew;
        }
        public bool debugModeError()
        {
            return true;
        }

        public bool debugModeWarning<T>() => Debug.isDebugBuild && globalAllow && allowedWargning.Contains(typeof(T));

        public bool debugModeError<T>() => true;

        public static void Log<T>(object message) {
            if (Instance.debugModeLog<T>()) {
                // For example, Log<LevelLoader>("switching") writes "#LevelLoader#switching".
                logger.Log("#" + typeof(T).Name + "#" + message);
            }
        }

        public static void Log(object message)
        {
            if (Instance.debugModeLog())
            {
                logger.Log(message);
            }
        }

        public static void LogWarning<T>(string message) {
            if (Instance.debugModeWarning<T>()) {
                logger.Log(UnityEngine.LogType.Warning, "#" + typeof(T).Name + "#" + message);
            }
        }

        public static void LogWarning(string message)
        {
            if (Instance.debugModeWarning())
            {
                logger.Log(UnityEngine.LogType.Warning, message);
            }
        }

        public static void LogError<T>(string message) {
            if (Instance.debugModeError<T>()) {
                logger.Log(UnityEngine.LogType.Error, "#" + typeof(T).Name + "#" + message);
            }
        }

        public static void LogError(string message)
        {
            if (Instance.debugModeError())
            {
                logger.Log(UnityEngine.LogType.Error, message);
            }
        }

        public static void LogFormat<T>(string message, params object[] args) {
            if (Instance.debugModeLog<T>()) {
                // The prefix becomes part of the format string, so braces inside the type name
                // would also be parsed as format items.
                logger.LogFormat(UnityEngine.LogType.Log, "#" + typeof(T).Name + "#" + message, args);
            }
        }

        public static void LogFormat(string message, params object[] args)
        {
            if (Instance.debugModeLog())
            {
                logger.LogFormat(UnityEngine.LogType.Log, message, args);
            }
        }

        public static void LogWarningFormat<T>(string message, params object[] args) {
            if (Instance.debugModeWarning<T>()) {
                logger.LogFormat(UnityEngine.LogType.Warning, "#" + typeof(T).Name + "#" + message, args);
            }
        }

        public static void LogWarningFormat(string message, params object[] args)
        {
            if (Instance.debugModeWarning())
            {
                logger.LogFormat(UnityEngine.LogType.Warning, message, args);
            }
        }

        public static void LogErrorFormat<T>(string message, params object[] args) {
            if (Instance.debugModeError<T>()) {
                logger.LogFormat(UnityEngine.LogType.Error, "#" + typeof(T).Name + "#" + message, args);
            }
        }

        public static void LogErrorFormat(string message, params object[] args)
        {
            if (Instance.debugModeError())
            {
                logger.LogFormat(UnityEngine.LogType.Error, message, args);
            }
        }

        public void DataChanged() {
        }

        // Debug interface
        public void LogFormat(UnityEngine.LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            // The ILogHandler members forward directly to the default logger and bypass every
            // gate.
            logger.LogFormat(logType, context, format, args);
        }

        public void LogException(Exception exception, UnityEngine.Object context)
        {
            logger.LogException(exception, context);
        }
    }
}

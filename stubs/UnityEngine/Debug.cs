// Stand-in for the engine's Debug and logger: prints to the console (Debug.Silent turns that off) and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every Debug call goes through one Logger, which filters by logEnabled and filterLogType and
    /// passes the text to Write. Write prints Log messages to standard output and other types to
    /// standard error with the type as a prefix. It then raises Application.logMessageReceived,
    /// filling the stack trace only for exceptions.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
        void Log(object message);
        void Log(LogType logType, string tag, object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        bool Allowed(LogType t) => logEnabled && (t == LogType.Exception || t <= filterLogType);
        public void Log(LogType logType, object message) { if (Allowed(logType)) Debug.Write(logType, Debug.Text(message)); }
        public void Log(object message) => Log(LogType.Log, message);
        public void Log(LogType logType, string tag, object message) => Log(logType, (object)(tag + ": " + Debug.Text(message)));
        public void Log(string tag, object message) => Log(LogType.Log, tag + ": " + Debug.Text(message));
        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag + ": " + Debug.Text(message));
        public void LogError(string tag, object message) => Log(LogType.Error, tag + ": " + Debug.Text(message));
        public void LogFormat(LogType logType, Object context, string format, params object[] args) => Log(logType, string.Format(format, args));
        public void LogException(Exception exception, Object context) { if (logEnabled) Debug.Write(LogType.Exception, exception.ToString()); }
    }

    public static class Debug
    {
        // When true nothing is printed; messages are still raised to Application.logMessageReceived.
        public static bool Silent;

        public static ILogger unityLogger { get; } = new Logger();
        [Obsolete] public static ILogger logger => unityLogger;
        /// <summary>
        /// isDebugBuild is fixed at false in this stub, whereas Unity reports true in the editor
        /// and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        internal static string Text(object message) => message == null ? "Null" : message.ToString();

        internal static void Write(LogType type, string text)
        {
            if (!Silent)
            {
                var w = type == LogType.Log ? Console.Out : Console.Error;
                w.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
            Application.RaiseLog(text, type == LogType.Exception ? text : "", type);
        }

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => unityLogger.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => unityLogger.LogException(exception, context);
        public static void Assert(bool condition) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, string message, Object context) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        /// <summary>
        /// Break does nothing in this stub, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }
}

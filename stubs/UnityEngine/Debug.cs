// Stand-in for Unity's UnityEngine.Debug, LogType and StackTraceUtility: log lines go to standard output and to the registered log callback.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Log calls print to standard output and also reach Application.logCallback. isDebugBuild is
    /// always false, whereas Unity gives true in the editor and in development builds. DrawLine and
    /// DrawRay do nothing.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Write(LogType.Log, string.Empty, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, "Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, "Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Application.LogCallback cb = Application.logCallback;
            if (cb != null)
            {
                cb(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
            }
        }

        static void Write(LogType type, string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(prefix + text);
            Application.LogCallback cb = Application.logCallback;
            if (cb != null)
            {
                cb(text, StackTraceUtility.ExtractStackTrace(), type);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return Environment.StackTrace;
        }
    }
}

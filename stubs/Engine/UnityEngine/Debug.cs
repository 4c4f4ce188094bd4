// Stand-in for Unity's UnityEngine.Debug, LogType and StackTraceUtility (engine not available here).
using System;

namespace UnityEngine
{
    /// <summary>
    /// This enum has no Assert entry. Unity's LogType has Assert = 1, between Error and Warning.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return new System.Diagnostics.StackTrace(1, true).ToString();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception);
        }

        // Nothing is drawn here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
        {
        }

        static void Write(LogType type, object message, Exception exception)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type == LogType.Warning ? "[Warning] " : "[Error] ";
            Console.WriteLine(prefix + (exception == null ? text : exception.ToString()));
            if (!Application.HasLogListeners)
            {
                return;
            }
            string stackTrace = exception != null ? exception.StackTrace ?? string.Empty : new System.Diagnostics.StackTrace(2, true).ToString();
            if (EngineLoop.OnLoopThread)
            {
                Application.RaiseLog(text, stackTrace, type);
            }
            else
            {
                EngineLoop.Post(() => Application.RaiseLog(text, stackTrace, type));
            }
        }
    }
}

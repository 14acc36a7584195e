// Stand-in for UnityEngine.Debug: prints to the console and raises Application.logMessageReceived(Threaded).
using System;
using System.Threading;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) => Write(LogType.Log, message, null);
        /// <summary>
        /// The context argument is dropped here, and in every other overload that takes one. In
        /// Unity it ties the message to that object in the Editor's Console.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) =>
            Write(LogType.Exception, $"{exception.GetType().FullName}: {exception.Message}", exception.StackTrace ?? "");

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message is Object o && !o ? "null" : message.ToString();
            stackTrace ??= type == LogType.Log ? "" : Environment.StackTrace;
            lock (s_Lock)
            {
                var w = type == LogType.Log ? Console.Out : Console.Error;
                w.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
                if (type == LogType.Exception && stackTrace.Length > 0) w.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace, type, Thread.CurrentThread.ManagedThreadId == EngineHost.MainThreadId);
        }
    }
}

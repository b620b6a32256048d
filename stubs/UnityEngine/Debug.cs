// Stand-in for UnityEngine.Debug: messages go to standard error and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log, "");

        public static void LogWarning(object message) => Write(message, LogType.Warning, "");

        public static void LogError(object message) => Write(message, LogType.Error, "");

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) =>
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);

        /// <summary>
        /// Log, LogWarning and LogError hand listeners an empty stack trace, whereas Unity by
        /// default passes the caller's stack.
        /// </summary>
        private static void Write(object message, LogType type, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (type == LogType.Exception)
                Console.Error.WriteLine(stackTrace);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}

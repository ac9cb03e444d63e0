// Stands in for Unity's engine: UnityEngine.Debug writes to the console; Debug.logger is an
// ILogger that does the same.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
    }

    public static class Debug
    {
        private sealed class ConsoleLogger : ILogger
        {
            public void Log(string tag, object message) { Debug.Log(tag + ": " + message); }
            public void LogWarning(string tag, object message) { Debug.LogWarning(tag + ": " + message); }
        }

        private static readonly ILogger s_Logger = new ConsoleLogger();

        public static ILogger logger { get { return s_Logger; } }

        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }

        /// <summary>
        /// A null message leaves the text after the prefix empty here. Unity writes Null for it, as
        /// Log above does.
        /// </summary>
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }
}

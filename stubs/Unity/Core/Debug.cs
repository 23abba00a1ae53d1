// Stands in for Unity's UnityEngine.Debug (and LogType): writes to the console and tells Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        // Scene-view lines are not drawn here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.WriteLine(text); else Console.Error.WriteLine(type + ": " + text);
            Application.Logged(text, type);
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
}

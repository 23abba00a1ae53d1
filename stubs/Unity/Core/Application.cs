// Stands in for Unity's UnityEngine.Application: paths beside the program, the platform, quitting.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// The game is a phone game; the stand-in plays an Android phone.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() { EngineHost.QuitRequested = true; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Unlike Unity, which passes the message's stack trace, this stub always hands every
        /// handler an empty one.
        /// </summary>
        internal static void Logged(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }
        internal static void Reset() { logMessageReceived = null; targetFrameRate = -1; }
    }

    /// <summary>
    /// Only two of Unity's platforms are defined here.
    /// </summary>
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
}

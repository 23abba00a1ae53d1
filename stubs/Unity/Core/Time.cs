// Stands in for Unity's UnityEngine.Time: a fixed frame rate (Application.targetFrameRate, else 30 a second), so runs repeat.
namespace UnityEngine
{
    public class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }
}

// Stands in for Unity's UnityEngine.Screen and SystemInfo: a 720x1280 phone screen and a fixed device id.
namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
        public static int sleepTimeout { get; set; }
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
    }
}

// Stands in for Unity's RenderSettings and QualitySettings: settings kept and not used (nothing is drawn).
namespace UnityEngine
{
    public sealed class RenderSettings : Object
    {
        public static Color fogColor { get; set; }
    }

    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; }
    }
}

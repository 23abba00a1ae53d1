// Stands in for Unity's AudioClip and AudioDataLoadState: a named sound of a length in seconds (no samples).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        public float length { get; internal set; }

        // A clip is loaded as soon as it exists.
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
    }

    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loaded = 2
    }
}

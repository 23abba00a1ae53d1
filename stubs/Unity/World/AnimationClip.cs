// Stands in for Unity's AnimationClip: a named clip of a length in seconds (no curves).
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        internal AnimationClip() { }

        public float length { get; internal set; }

        // The clip's own wrap mode, as imported; Default leaves it to the Animation's.
        internal WrapMode wrapMode;
    }
}

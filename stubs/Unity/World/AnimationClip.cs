// Stands in for Unity's AnimationClip: a named clip of a length in seconds (no curves).
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        internal AnimationClip() { }

        public float length { get; internal set; }
    }
}

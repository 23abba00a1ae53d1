// Stands in for Unity's AnimationState (and its base TrackedReference): one clip's playback, its time running with Time.time.
namespace UnityEngine
{
    public class TrackedReference
    {
    }

    public sealed class AnimationState : TrackedReference
    {
        internal readonly Animation owner;
        bool m_Enabled;
        float m_Speed = 1f;
        float timeAtStamp, stamp;

        internal AnimationState(Animation owner, AnimationClip clip) { this.owner = owner; this.clip = clip; }

        public AnimationClip clip { get; }
        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }

        // Seconds into the clip; it advances by speed while the state is enabled.
        public float time
        {
            get { return m_Enabled ? timeAtStamp + (Time.time - stamp) * m_Speed : timeAtStamp; }
            set { timeAtStamp = value; stamp = Time.time; }
        }

        public float speed
        {
            set { time = time; m_Speed = value; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { float t = time; m_Enabled = value; time = t; }
        }

        // Enabled and, unless the clip (or, by default, the animation) loops, not yet past the clip's end.
        internal bool Playing { get { return m_Enabled && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.Default && owner.Loops || time < length); } }

        // Stops and goes back to the start.
        internal void Halt() { m_Enabled = false; time = 0f; }
    }
}

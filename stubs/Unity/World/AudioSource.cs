// Stands in for Unity's AudioSource: plays nothing, but is playing from Play until its clip's length has passed (Time.time), or until Stop when it loops.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float maxDistance { get; set; }

        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }

        // Seconds into the clip (0 when stopped); setting it jumps there.
        public float time
        {
            get
            {
                if (!isPlaying)
                    return 0f;
                float t = Time.time - startedAt;
                return loop && clip.length > 0f ? t % clip.length : t;
            }
            set { startedAt = Time.time - value; }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop() { playing = false; }
    }
}

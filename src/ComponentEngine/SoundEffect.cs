using System;

namespace ComponentEngine.Extend
{
    /// <summary>
    /// 声音表现: a sound clip (a bundle under AUDIO_DIR) played start_point seconds after the
    /// action or hit begins. An empty asset plays nothing.
    /// </summary>
    [Serializable]
    public class SoundEffect
    {
        public string asset = string.Empty;

        public float start_point = 0;

        public SoundEffect()
        {
        }

        public SoundEffect(SoundEffect source)
        {
            asset = source.asset;
            start_point = source.start_point;
        }
    }
}

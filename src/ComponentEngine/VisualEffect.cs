using System;

namespace ComponentEngine
{
    /// <summary>
    /// 特效表现: an effect model (a bundle under EFFECT_DIR) shown at a bone, from start_point for
    /// valid_time seconds. binding names the bone; "不绑定" or "无" is the unit itself. An empty
    /// asset shows nothing.
    /// </summary>
    [Serializable]
    public class VisualEffect
    {
        public string name = string.Empty;

        public string asset = string.Empty;

        public string binding = "不绑定";

        public float start_point = 0;

        public float valid_time = 1;

        public VisualEffect()
        {
        }

        public VisualEffect(string name)
        {
            this.name = name;
        }

        public VisualEffect(VisualEffect source)
        {
            name = source.name;
            asset = source.asset;
            binding = source.binding;
            start_point = source.start_point;
            valid_time = source.valid_time;
        }
    }
}

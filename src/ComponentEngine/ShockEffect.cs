using System;

namespace ComponentEngine.Extend
{
    /// <summary>
    /// 震屏表现: shakes the main camera by up to strength units for valid_time seconds, starting
    /// start_point seconds after the action or hit begins. A valid_time of 0 shakes nothing.
    /// </summary>
    [Serializable]
    public class ShockEffect
    {
        public float start_point = 0;

        public float valid_time = 0;

        public float strength = 0.2f;

        public ShockEffect()
        {
        }

        public ShockEffect(ShockEffect source)
        {
            start_point = source.start_point;
            valid_time = source.valid_time;
            strength = source.strength;
        }
    }
}

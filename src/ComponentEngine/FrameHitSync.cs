using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 命中同步 from the caster's side: the hit (skill_hit) reached the units in effects (hit
    /// reaction) and hurts (damage, keyed by role), and shifts move units. DomeSceneCore hands each
    /// part to its unit.
    /// </summary>
    public class FrameHitSync : FrameSync
    {
        public class HitEffect
        {
            public int iRole;
            public int iAttackNumber;
            public bool triger_shift;
        }

        public class HitDamage
        {
            public int iRole;
            public int iValue;
            public bool isCrit;
        }

        public Hit skill_hit;
        public List<HitEffect> effects = new List<HitEffect>();
        public Dictionary<int, HitDamage> hurts = new Dictionary<int, HitDamage>();
        public List<FrameSync> shifts;

        public FrameHitSync(int role, uint frame)
            : base(role, frame)
        {
            actionType = EFrameSyncType.EHit;
        }
    }
}

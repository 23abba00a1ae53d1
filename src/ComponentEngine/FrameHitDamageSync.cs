namespace ComponentEngine
{
    /// <summary>
    /// The damage part of a FrameHitSync for one target; castUnit is the attacker.
    /// </summary>
    public class FrameHitDamageSync : FrameSync
    {
        public FrameHitSync.HitDamage damage;
        public Hit skill_hit;
        public DomeUnitCore castUnit;

        public FrameHitDamageSync(int role, uint frame, FrameHitSync.HitDamage damage, Hit skill_hit)
            : base(role, frame)
        {
            actionType = EFrameSyncType.EHitDamage;
            this.damage = damage;
            this.skill_hit = skill_hit;
        }
    }
}

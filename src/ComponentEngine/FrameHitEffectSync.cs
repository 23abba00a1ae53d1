namespace ComponentEngine
{
    /// <summary>
    /// The hit reaction part of a FrameHitSync for one target; castUnit is the attacker.
    /// </summary>
    public class FrameHitEffectSync : FrameSync
    {
        public FrameHitSync.HitEffect effect;
        public Hit skill_hit;
        public DomeUnitCore castUnit;

        public FrameHitEffectSync(int role, uint frame, FrameHitSync.HitEffect effect, Hit skill_hit)
            : base(role, frame)
        {
            actionType = EFrameSyncType.EHitEffect;
            this.effect = effect;
            this.skill_hit = skill_hit;
        }
    }
}

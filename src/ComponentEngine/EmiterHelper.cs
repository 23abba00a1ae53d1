using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 发射器施放: one emitter of an action at work. From emit_time after it is triggered it fires
    /// emit_count bullets, one every emit_interval seconds, aimed by its origin rule at target or
    /// target_pos.
    /// </summary>
    public class EmiterHelper
    {
        public Emiter emiter;
        public DomeUnitCore master;
        public Bullet bullet;
        public ActionHelper action_helper;
        public DomeUnitCore target;
        public Vector3 target_pos;
        public float start_time;
        public int emitted;

        /// <summary>
        /// Where a static emitter stands, taken when it is triggered. An emitter started by a
        /// bullet's follow-up suit stands where that bullet ended.
        /// </summary>
        public bool has_origin;
        public Vector3 origin_pos;
        public Quaternion origin_rot = Quaternion.identity;

        public EmiterHelper(Emiter emiter, DomeUnitCore master, Bullet bullet, ActionHelper action_helper)
        {
            this.emiter = emiter;
            this.master = master;
            this.bullet = bullet;
            this.action_helper = action_helper;
        }

        public SkillHelper skill_helper
        {
            get { return action_helper != null ? action_helper.skill_helper : null; }
        }

        /// <summary>
        /// The attack this emitter belongs to, which an interrupted attack is matched by.
        /// </summary>
        public int attack_id
        {
            get { return action_helper != null ? action_helper.iAttackNumber : 0; }
        }
    }
}

namespace ComponentEngine
{
    /// <summary>
    /// 动作施放: one action of a skill cast. start_time is when it began playing and
    /// iAttackNumber the attack it belongs to.
    /// </summary>
    public class ActionHelper
    {
        public Action action;
        public int action_index;
        public SkillHelper skill_helper;
        public float start_time;
        public int iAttackNumber;

        public ActionHelper(Action action, int action_index, SkillHelper skill_helper)
        {
            this.action = action;
            this.action_index = action_index;
            this.skill_helper = skill_helper;
        }

        public static implicit operator bool(ActionHelper exists)
        {
            return !object.ReferenceEquals(exists, null);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 技能施放: one cast of a skill by its master. It walks the skill's chain of actions;
    /// current_action_pointer is the action being played and becomes null past the last one.
    /// </summary>
    public class SkillHelper
    {
        public Skill skill;
        public int skill_id;
        public int skill_type;
        public int attack_id;
        public Vector3 target_pos;
        /// <summary>
        /// Set when the cast came with a target position (the AI aims at its target's position):
        /// the master then turns to target_pos instead of looking for a target itself.
        /// </summary>
        public bool enforce_target_pos;
        public DomeUnitCore last_target;
        public DomeUnitCore master;
        public ActionHelper current_action_pointer;

        private LinkedList<ActionHelper> actions = new LinkedList<ActionHelper>();
        private LinkedListNode<ActionHelper> current_node;

        public SkillHelper(Skill skill, DomeUnitCore master, int skill_id, int type, int attack_id, bool has_target_pos, Vector3 target_pos)
        {
            this.skill = skill;
            this.master = master;
            this.skill_id = skill_id;
            this.skill_type = type;
            this.attack_id = attack_id;
            this.enforce_target_pos = has_target_pos;
            this.target_pos = target_pos;
            for (int i = 0; i < skill.actions.Count; ++i)
            {
                actions.AddLast(new ActionHelper(skill.actions[i], i, this));
            }
            current_node = actions.First;
            current_action_pointer = current_node != null ? current_node.Value : null;
        }

        /// <summary>
        /// The node after the current action; null at the end of the chain.
        /// </summary>
        public LinkedListNode<ActionHelper> NextActionNode
        {
            get { return current_node != null ? current_node.Next : null; }
        }

        public ActionHelper NextAction
        {
            get
            {
                LinkedListNode<ActionHelper> node = NextActionNode;
                return node != null ? node.Value : null;
            }
        }

        public void SwitchToNextAction()
        {
            if (current_node != null)
                current_node = current_node.Next;
            current_action_pointer = current_node != null ? current_node.Value : null;
        }

        public static implicit operator bool(SkillHelper exists)
        {
            return !object.ReferenceEquals(exists, null);
        }
    }
}

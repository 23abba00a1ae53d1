using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 攻击队列: attacks a unit was asked for while it was still busy with an attack. When the
    /// action ends, ActionComponent asks whether one waits and starts it.
    /// </summary>
    public sealed class AttackQueueComponent : DomeComponent
    {
        private Queue<FrameAttackSync> attacks = new Queue<FrameAttackSync>();

        public void Enqueue(FrameAttackSync attack)
        {
            attacks.Enqueue(attack);
        }

        public void Clear()
        {
            attacks.Clear();
        }

        /// <summary>
        /// -1 when no attack waits; 1 when the next one is of skill_id, so it goes on with the
        /// combo; 0 when it is another skill, which starts afresh.
        /// </summary>
        public int ExistNextAttack(int skill_id)
        {
            if (attacks.Count == 0)
                return -1;
            return attacks.Peek().iSkillId == skill_id ? 1 : 0;
        }

        /// <summary>
        /// Starts the next waiting attack from this logic frame.
        /// </summary>
        public void DoNextAttack()
        {
            if (attacks.Count == 0)
                return;
            FrameAttackSync attack = attacks.Dequeue();
            attack.iBeginFrameo = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
            ((DomeUnitCore)Entity).DoAction(attack, DomeSceneCore.Instance);
        }

        /// <summary>
        /// An action of attack number iAttackNumber has started; waiting attacks numbered up to it
        /// are already played and are dropped.
        /// </summary>
        public void OnPlayAction(ActionHelper action_helper)
        {
            while (attacks.Count > 0 && attacks.Peek().iAttackNumber <= action_helper.iAttackNumber)
            {
                attacks.Dequeue();
            }
        }
    }
}

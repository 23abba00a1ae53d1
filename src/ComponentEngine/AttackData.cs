using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// An attack being prepared: the FrameAttackSync's values plus what
    /// ActionComponent.PreCheckSkillAction finds out about the action to play (its time and
    /// whether it lets the unit move or turn).
    /// </summary>
    public class AttackData
    {
        public int iSkillId;
        public byte iSkillType;
        public Vector3 goalPos;
        public int iAttackNumber;
        public int iActionBaseId;
        public Skill skillData;
        public bool hadTargetPos;
        public float fSpeed;

        public float fTime;                 //动作时间
        public bool canMove;                //可以移动
        public bool canRot;                 //可以旋转

        public AttackData(FrameAttackSync sync)
        {
            iSkillId = sync.iSkillId;
            iSkillType = sync.iSkillType;
            goalPos = sync.goalPos;
            iAttackNumber = sync.iAttackNumber;
            iActionBaseId = sync.iActionBaseId;
            skillData = sync.skillData;
            hadTargetPos = sync.hadTargetPos;
            fSpeed = sync.fSpeed;
        }
    }
}

using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 攻击同步: cast skill iSkillId. iActionBaseId -1 lets the unit pick the next action of its
    /// combo; skillData is looked up by id when it is not given.
    /// </summary>
    public class FrameAttackSync : FrameSync
    {
        public int iSkillId;                //技能id
        public byte iSkillType;             //技能类型
        public Vector3 goalPos;             //目标位置
        public int iAttackNumber;           //攻击序号
        public int iActionBaseId = -1;      //指定的动作id
        public Skill skillData;             //技能数据
        public bool hadTargetPos;           //是否指定目标位置
        public float fSpeed;                //冲刺速度
        public uint iEndFameno;             //结束帧号

        public FrameAttackSync(int role, uint frame)
            : base(role, frame)
        {
            actionType = EFrameSyncType.EAttack;
        }

        /// <summary>
        /// Sets iEndFameno to the begin frame plus the length of the action the unit would play
        /// next for this skill, ten frames a second rounded up (0.34 s is 4 frames), at least one.
        /// </summary>
        public void ComputeEndFrameo(DomeUnitCore unit)
        {
            if (skillData == null)
                skillData = FightManager.Instance.GetSkill(iSkillId);
            AttackData data = new AttackData(this);
            int frames = 1;
            if (unit.Action != null && unit.Action.PreCheckSkillAction(ref data))
                frames = Mathf.Max(1, Mathf.CeilToInt(data.fTime * 10f));
            iEndFameno = iBeginFrameo + (uint)frames;
        }
    }
}

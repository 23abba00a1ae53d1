using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Plain record of one skill's numbers; Refresh copies another instance's values into this one
    /// field by field.
    /// </summary>
    public class SkillData
    {
        public int iBaseSkillId = 0;						//技能ID
        public int iRealSkillId = 0;						//技能要找对应的资源ID（以前是 技能等级*100 + 技能ID 现在是 排序k ＋ 技能基础ID）
        public int iLevel = 0;							//技能等级
        public int iCostEnergy = 0;						//消耗能量
        public int iPos = 0;                          // 技能位置
        public int[] iRecoveryEnergy = null;					//每个攻击动作回血值
        public float fColdTime = 0;					//技能冷却
        public float fReduceEnergy = 0;				//能量减免
        public float fReduceSkillCold = 0;				//技能冷却减免
        public float fHarmAddRate = 0;					//技能伤害加成
        public int iExtraBuff = 0;						//附加BUFF
        public float fMaxAttackRange = 0;				//技能最大攻击距离
        public float fMinAttackRange;					//技能最小攻击距离
        public float fCurrColdTime = 0;				//当前机能冷却
        public float lastColdTime = 0;					//能量回复CD时间
        public int skillType = 0;//技能类型

		/// <summary>
		/// Copies every field except fMinAttackRange, skillType and the unnumbered fields, which
		/// keep their current values; iRecoveryEnergy is shared by reference, not cloned.
		/// </summary>
		public void Refresh(SkillData data){
			iBaseSkillId=data.iBaseSkillId;								//技能ID
			iRealSkillId = data.iRealSkillId;						//技能要找对应的资源ID（以前是 技能等级*100 + 技能ID 现在是 排序k ＋ 技能基础ID）
			iLevel = data.iLevel;							//技能等级
			iCostEnergy = data.iCostEnergy;						//消耗能量
			iPos = data.iPos;
            iRecoveryEnergy = data.iRecoveryEnergy;					//每个攻击动作回血值
			fColdTime = data.fColdTime;					//技能冷却
			fReduceEnergy = data.fReduceEnergy;				//能量减免
			fReduceSkillCold = data.fReduceSkillCold;				//技能冷却减免
			fHarmAddRate = data.fHarmAddRate;					//技能伤害加成
			iExtraBuff = data.iExtraBuff;						//附加BUFF
			fMaxAttackRange = data.fMaxAttackRange;				//技能最大攻击距离
			fCurrColdTime = data.fCurrColdTime;				//当前机能冷却
			lastColdTime=data.lastColdTime;

		}
    }

    /// <summary>
    /// Per-unit record of the attack step in progress, the skill it belongs to and whether it has
    /// landed a hit yet.
    /// </summary>
    public class AttackCache
    {
        public int iAttackNumber = 0;		  //当前段
        public int iBaseSkillId = 0;          //技能ID
        public bool hadHandleHit = false;       //标志是否对目标造成了伤害
        public int iRecoveryEnergy = 0;         //每个攻击原地回血
    }


    /// <summary>
    /// Display text for one skill together with the element it is tied to.
    /// </summary>
    public class SkillElem
    {
        public int iSkillId;					// ID
        public int iElemId;
        public string strName;					// 名称
        public string strFunc;					// 功能
        public string strKwds;					// 关键字
        public string strDes;					// 描述
        public BaseElem elem;
    }
}

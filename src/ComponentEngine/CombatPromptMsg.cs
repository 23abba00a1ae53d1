/*
 * Builds a combat prompt message holding an amount as text, with crit, hurt-or-heal, skill type
 * and attacker type; its message type is always ECombat.
 */
using UnityEngine;

namespace ComponentEngine
{
    public class CombatPromptMsg : PromptMsg
    {
        public string value;
        public bool isCrit;//是否要暴击
        public bool isHurt;//伤害或回复
        public int iSkillType;
        public EUnitType attackerType;

        public CombatPromptMsg(int value, EUnitType attackerType, int skillType, bool crit = false, bool hurt = true)
        {
            // Stored without its sign, so -25 and 25 both show as 25, and isHurt carries whether
            // it is damage or healing.
            this.value = Mathf.Abs(value).ToString();
            isCrit = crit;
            isHurt = hurt;
            this.attackerType = attackerType;
            iSkillType = skillType;

            msgType = ComponentEngine.EMsgType.ECombat;
        }
    }
}

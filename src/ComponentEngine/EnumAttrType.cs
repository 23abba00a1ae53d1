namespace ComponentEngine
{
    /// <summary>
    /// 属性类型: the attributes of a fighting unit that buffs, props and the UI name. The i* values
    /// are whole numbers; the f* ones are kept as numbers scaled by 1000 (move speed 3000 = 3 units
    /// per second).
    /// </summary>
    public enum EnumAttrType
    {
        iCurrHp,                //当前生命
        iCurEnergy,             //当前魔法
        iCurrArmor,             //当前护甲
        iMaxHp,                 //最大生命
        iMaxEnergy,             //最大魔法
        iAttack,                //攻击力
        iMinAttack,             //最小攻击
        iMaxAttack,             //最大攻击
        iDefense,               //防御
        iPenetrate,             //穿透
        iDodge,                 //闪避(千分比)
        iCrit,                  //暴击(千分比)
        fCritHurtRate,          //暴击伤害
        iMagic,                 //魔力
        iMitigationRating,      //减免系数
        fRecoveryHp,            //生命恢复
        fRecEnergy,             //魔法恢复
        fMoveSpeed,             //速度
        fAttackInterval,        //攻速
        iMetallicityAttack,     //金系攻击
        iFireAttack,            //火系攻击
        iAirresAttack,          //水系攻击
        iWoodAttack,            //木系攻击
        iSoilAttack,            //土系攻击
        iMetallicityDefense,    //金系防御
        iFireDefense,           //火系防御
        iAirresDefense,         //水系防御
        iWoodDefense,           //木系防御
        iSoilDefense,           //土系防御
        iWeakness,              //弱点
        iExtraExp,              //额外经验
        iExtraGold,             //额外黄金
        iLucky,                 //幸运值
        iAssistAttack,          //辅助攻击
        iAssistMinAttack,       //辅助最小攻击
        iAssistMaxAttack,       //辅助最大攻击
        iAssistDefense,         //辅助防御
    }
}

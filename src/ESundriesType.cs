/// <summary>
/// 杂物小类 (Props.iSmallType of an ESundries prop): what using it in a dungeon does.
/// </summary>
public enum ESundriesType
{
    EHp = 0,            //回血
    EEnergy = 1,        //回魔
    EBackToTown = 2,    //回城卷轴
    EIce = 3,           //冰冻(关闭标记)
    ESkill = 4,         //特殊技能(MySceneManager.OnSpecialElem)
}

/// <summary>
/// 触发类型 of a dungeon unit, saved with it as a number (MySceneManager.SaveContinueLayerDetails)
/// and written the same way in the layout table.
/// </summary>
public enum ETriggerType
{
    EColliection,   //采集物(金币袋,boss触发)
    ETrap,          //陷阱
    EOpenDungeon,   //开启副本
    ETravel,        //下层入口
    ERune,          //符文
    EChests,        //宝箱
    EMonster,       //怪物
    EOpenUI,        //打开界面(附魔台,镀金台)
}

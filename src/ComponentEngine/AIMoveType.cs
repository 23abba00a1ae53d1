namespace ComponentEngine
{
    /// <summary>
    /// Why the AI's current travel was started, so FinishMove knows what arriving means.
    /// </summary>
    public enum AIMoveType
    {
        ENavigate,      //巡逻
        EBackToBorn,    //回出生点
        EPurse,         //追击
        EFollow,        //跟随
        EWender,        //游荡
        EFlee,          //逃跑
        EDodge,         //躲避
    }
}

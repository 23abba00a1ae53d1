namespace ComponentEngine
{
    /// <summary>
    /// 提示信息类型 of a PromptMsg.
    /// </summary>
    public enum EMsgType
    {
        ECombat,    //战斗数值
        ENormal,    //普通文字
        EMoney,     //金钱
    }
}

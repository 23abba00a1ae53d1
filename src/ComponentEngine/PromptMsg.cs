namespace ComponentEngine
{
    /// <summary>
    /// 提示信息: text that floats over a unit (DomeSceneCore.AppendUnitPromptMsg); msgType tells
    /// which kind it is.
    /// </summary>
    public class PromptMsg
    {
        public EMsgType msgType;
    }
}

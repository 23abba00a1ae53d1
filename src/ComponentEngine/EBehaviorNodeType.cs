namespace ComponentEngine
{
    /// <summary>
    /// 行为树节点类型, read from a node's type attribute (anything unknown is Root).
    /// </summary>
    public enum EBehaviorNodeType
    {
        Root,
        Select,             //selector
        SelectRandom,       //randomselector
        SelectWeight,       //probableselector
        Sequence,           //sequence
        SequenceRandom,     //randomsequence
        Parallel,           //parallel
        ParallelAllTrue,    //strictparallel
        ParallelWeight,     //hybirdparallel
        Decorate,           //decorator
        Cooldown,           //cooldown
        Condition,          //condition
        Action,             //action
    }
}

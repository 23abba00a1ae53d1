/*
 * Pairs a node id with a true or false result; it has no behaviour of its own.
 */
namespace ComponentEngine
{
    sealed public class ConditionNode
    {
        public bool result;
        public int iNodeId;
    }
}

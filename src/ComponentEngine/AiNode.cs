/*
 * Holds one ActionBase and one BTNode together as two plain public fields.
 */
namespace ComponentEngine
{
    sealed public class AiNode
    {
        public ActionBase linkAction;
        public BTNode btNode;
    }
}

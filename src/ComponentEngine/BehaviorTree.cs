/*
 * Walks a loaded behaviour tree once against an AI component. Composite, condition, cooldown and
 * counter nodes are evaluated on the spot, and the action nodes reached are collected in a queue
 * for later. Run clears the caller's queue and cold-node list first. During the walk each action
 * reached is reset and enqueued, and each cooldown or counter node that passes is added to the
 * cold-node list. Conditions and the skill-selection action call BTInterface during the walk.
 * Nodes are BTNode objects with parent links, which Free follows while tearing the tree down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ComponentEngine
{
    public class BehaviorTree
    {
        private BTNode root;

        public BehaviorTree()
        {
           
        }

        /// <summary>
        /// Whatever type the node had is overwritten with Root, so every walk starts by passing
        /// through to its first child.
        /// </summary>
        public void SetRoot(BTNode node)
        {
            root = node;
            root.type = EBehaviorNodeType.Root;
        }

        public void Run(AIComponent obj, ref Queue<BTNode> nodesToDo, ref List<BTNode> nextColdNode)
        {
            if (root == null)
                return;

            // After Run the two collections hold only what this pass produced; a null root returns
            // early and leaves them untouched.
            nodesToDo.Clear();
            nextColdNode.Clear();
            ProcessChild(obj, root, ref nodesToDo, ref nextColdNode);
        }

        public void CallFunction(AIComponent obj, BTNode node)
        {
            ComponentDebuger.Log(("CallFunction " + node.behaviorName));
            BTInterface.CallFunction(obj, node);
        }

        /// <summary>
        /// Handles every type other than Condition and Action, with nodes being the node's own
        /// children, and returns the node's success or failure to its parent. A Root node looks
        /// only at its first child, and an empty child list makes nodes[0] throw.
        /// </summary>
        private bool ProcessChild(AIComponent obj, BTNode node, List<BTNode> nodes, ref Queue<BTNode> nextNodesToDo, ref List<BTNode> nextColdNode)
        {
            bool result = false;
            if (node.type == EBehaviorNodeType.Root)
            {
                return ProcessChild(obj, nodes[0], ref nextNodesToDo, ref nextColdNode);
            }
            else if (node.type == EBehaviorNodeType.Select)//选择顺序执行
            {
                // Select stops at the first child that succeeds; with no children it fails.
                foreach (BTNode child in nodes)
                {
                    result = ProcessChild(obj, child, ref nextNodesToDo, ref nextColdNode);
                    if (result == true)
                        break;
                }
                return result;
            }
            else if (node.type == EBehaviorNodeType.SelectRandom)//选择随机执行
            {
                ShuffleNodes(nodes);//每次随机重排子节点

                foreach (BTNode child in nodes)
                {
                    result = ProcessChild(obj, child, ref nextNodesToDo, ref nextColdNode);
                    if (result == true)
                        break;
                }
                return result;
            }
            else if (node.type == EBehaviorNodeType.SelectWeight)//选择有可能性执行
            {
                // node.weight here is the sum of the children's weights, which BehaviorTreeManager
                // sets when it reads the tree.
                int iTotalRate = node.weight;

                for (int i = 0; i < nodes.Count; i++)
                {
                    // The int overload of Random.Range excludes its upper bound, hence the + 1.
                    // With weights 3 and 2 and a total of 5, the draw runs from 1 to 5.
                    int iRandom = UnityEngine.Random.Range(1, iTotalRate + 1);
                    // Each child is taken with chance weight over the remaining total. With
                    // weights 3 and 2, the first child wins on draws 1 to 3, three times in five.
                    // Otherwise the total drops to 2, and the second child, with weight 2, is
                    // always chosen. If no child is drawn, result stays false.
                    if (iRandom <= nodes[i].weight)
                        return ProcessChild(obj, nodes[i], ref nextNodesToDo, ref nextColdNode);
                    else
                        iTotalRate -= nodes[i].weight;
                }
            }
            else if (node.type == EBehaviorNodeType.Sequence)//顺序
            {
                // Sequence stops at the first child that fails and succeeds only if every child
                // succeeded; with no children it fails, because result starts false.
                foreach (BTNode child in nodes)
                {
                    result = ProcessChild(obj, child, ref nextNodesToDo, ref nextColdNode);
                    if (result == false)
                        break;
                }
                return result;
            }
            else if (node.type == EBehaviorNodeType.SequenceRandom)//随机
            {
                ShuffleNodes(nodes);//每次随机重排子节点

                foreach (BTNode child in nodes)
                {
                    result = ProcessChild(obj, child, ref nextNodesToDo, ref nextColdNode);
                    if (result == false)
                        break;
                }
                return result;
            }
            else if (node.type == EBehaviorNodeType.Parallel)//并行多要求
            {
                // Every child runs, even after one has succeeded, and the node succeeds if at
                // least one did.
                foreach (BTNode child in nodes)
                {
                    if (ProcessChild(obj, child, ref nextNodesToDo, ref nextColdNode))
                        result = true;
                }
                return result;
            }
            else if (node.type == EBehaviorNodeType.ParallelAllTrue)//全或单条件满足
            {
                // All children run before any result is checked, so a failing child does not stop
                // the later ones; an empty list succeeds.
                bool[] all = new bool[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                {
                    all[i] = ProcessChild(obj, nodes[i], ref nextNodesToDo, ref nextColdNode);
                }

                for (int i = 0; i < all.Length; i++)
                {
                    if (all[i] == false)
                        return false;
                }
                return true;
            }
            else if (node.type == EBehaviorNodeType.ParallelWeight)//权值并行
            {
                // Here node.weight is the number of successes required, taken straight from the
                // XML weight attribute. With weight 2 and child results true, false, true, the
                // count is 2 and the node succeeds.
                bool[] all = new bool[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                {
                    all[i] = ProcessChild(obj, nodes[i], ref nextNodesToDo, ref nextColdNode);
                }

                int iSuccessCount = 0;
                for (int i = 0; i < all.Length; i++)
                {
                    if (all[i] == true)
                        ++iSuccessCount;
                }

                if (iSuccessCount >= node.weight)
                {
                    return true;
                }

                return false;
            }
            else if (node.type == EBehaviorNodeType.Decorate)//装备跟踪
            {
                // The counter check on the AI component, keyed by this node's id, gates the single
                // child, and only the first child is ever run. When the check passes, the node is
                // recorded as cold before its child runs, and the child's result then replaces the
                // check's result.
                result = obj.Counter(node.id, node.iCounterTime);
                ConditionNode condition = new ConditionNode();
                condition.iNodeId = node.id;
                condition.result = result;

                if (result == true)
                {
                    nextColdNode.Add(node);
                    if (nodes != null && nodes.Count > 0)
                        result = ProcessChild(obj, nodes[0], ref nextNodesToDo, ref nextColdNode);
                }
            }
            else if (node.type == EBehaviorNodeType.Cooldown)//cd跟踪
            {
                // Follows the same pattern as the counter node, but the component decides from the
                // node itself, which carries cdTime.
                result = obj.Cooldown(node);
                ConditionNode condition = new ConditionNode();
                condition.iNodeId = node.id;
                condition.result = result;
                if (result == true)
                {
                    nextColdNode.Add(node);
                    if (nodes != null && nodes.Count > 0)
                        result = ProcessChild(obj, nodes[0], ref nextNodesToDo, ref nextColdNode);
                }
            }
            return result;
        }

        /// <summary>
        /// A Condition's result is the BTInterface call's result. An Action always reports success
        /// because it is only queued to run later. Every other type recurses into its children.
        /// </summary>
        private bool ProcessChild(AIComponent obj, BTNode node, ref Queue<BTNode> nextNodesToDo, ref List<BTNode> nextColdNode)
        {
            bool result = true;
            if (node.type == EBehaviorNodeType.Condition)
            {
                result = BTInterface.CallFunction(obj, node);
                ConditionNode condition = new ConditionNode();
                condition.iNodeId = node.id;
                condition.result = result;

            }
            else if (node.type == EBehaviorNodeType.Action)
            {
                // Clears isStart and isDone so the queued action starts fresh; BTInterface case 52
                // refuses to cast while isStart is true.
                node.Reset();
                nextNodesToDo.Enqueue(node);

                // Skill selection also runs now, so the choice is made during the walk, and its
                // return value does not affect this node's result.
                if (node.behaviorID == 51)//直接调起技能 挨打不会重选
                    BTInterface.CallFunction(obj, node);
            }
            else//can be extended
                result = ProcessChild(obj, node, node.nodes, ref nextNodesToDo, ref nextColdNode);
            return result;
        }

        /// <summary>
        /// Does five random swaps of adjacent children. Range(0, Count-1) picks any pair, and
        /// with 2 children only index 0 is possible.
        /// </summary>
        private void ShuffleNodes(List<BTNode> nodes)
        {
            if (nodes.Count < 2)
                return;

            BTNode node = null;
            for (int i = 0; i < 5; i++)
            {
                int first = Random.Range(0, nodes.Count - 1);
                int second = first + 1;

                node = nodes[first];
                nodes[first] = nodes[second];
                nodes[second] = node;
            }
        }

        public void Free()
        {
            // Free on the root clears every subtree recursively and returns the root's parent,
            // which is null for the root built by BehaviorTreeManager, so the loop ends after one
            // pass.
            BTNode node = root;
            while (node != null)
            {
                node = Free(node);
            }
        }

        /// <summary>
        /// Empties and drops each child list depth first, then returns the node's parent.
        /// </summary>
        private BTNode Free(BTNode node)
        {
            if (node != null)
            {
                if (node.nodes == null)
                {
                    BTNode parent = node.parent;
                    node = null;
                    return parent;
                }
                else
                {
                    foreach (BTNode child in node.nodes)
                    {
                        Free(child);
                    }
                    node.nodes.Clear();
                    node.nodes = null;
                    BTNode parent = node.parent;
                    node = null;
                    return parent;
                }
            }
            else
                return null;
        }
    }

    public class BTNode
    {
        /// <summary>
        /// For cooldown and counter nodes this is the generated id counted from 100000, unless a
        /// registered script's first argument replaces it.
        /// </summary>
        public int id;
        public EBehaviorNodeType type;
        public BTNode parent;
        public List<BTNode> nodes;

        /// <summary>
        /// Comes from the interface table, and stays 0 when the node's script name is not
        /// registered.
        /// </summary>
        public int behaviorID;
        /// <summary>
        /// For SelectWeight this is the sum of its children's weights; for ParallelWeight it is the
        /// number of successes required; otherwise it is the XML weight, which counts toward the
        /// parent's total.
        /// </summary>
        public int weight;
        public float cdTime;
        public int iCounterTime;
        public double[] parmV;
        public string[] parmStr;
        public string behaviorName;
        public bool loop;
        public bool isDone;
        public bool isStart;

        public void Reset()
        {
            isStart = false;
            isDone = false;
        }
    }
}

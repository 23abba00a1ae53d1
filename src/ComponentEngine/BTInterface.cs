/*
 * Maps a behaviour-tree node's numeric behaviorID to one call on the AI component and returns that
 * call's bool as the node's result. The id comes from the interface table that BehaviorTreeManager
 * reads. The arguments come from the node's parsed numeric array parmV and string array parmStr.
 * Ids 1 to 15 are checks used by condition nodes, and ids from 51 up are actions. BehaviorTree
 * calls this for every condition node, and for id 51 as soon as that action is queued. Numeric
 * parameters are stored as double and cast here to the type each method takes.
 */
using System;

namespace ComponentEngine
{
    public class BTInterface
    {
        /// <summary>
        /// Where a method has optional trailing parameters, the branch with the longest argument
        /// list the array can fill wins, so a node with three values calls the three-argument
        /// overload. Casting a double to int, short or byte drops the fraction, so 2.7 becomes 2.
        /// An id with no case here leaves result false.
        /// </summary>
        static public bool CallFunction(AIComponent obj, BTNode node)
        {
            // Stays false whenever a case's guard rejects the parameters, so in many cases a
            // missing or short parmV fails the node instead of running the call.
            bool result = false;
            switch (node.behaviorID)
            {
                //Target
                case 1:
                    if (node.parmV != null)
                    {
                        // With only one value the target call gets 0 and -1 for the other two
                        // arguments; with two values it gets -1 for the third.
                        if (node.parmV.Length > 2)
                            result = obj.SetTarget((byte)node.parmV[0], (short)node.parmV[1], (short)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.SetTarget((byte)node.parmV[0], (short)node.parmV[1], -1);
                        else if (node.parmV.Length > 0)
                            result = obj.SetTarget((byte)node.parmV[0], 0, -1);
                    }
                    break;
                case 2:
                    result = obj.FarFormBorn();
                    break;
                case 3:
                    // With no value configured, the call is given -1 as its radius.
                    if (node.parmV.Length > 0)
                        result = obj.WithinAttackRadius((float)node.parmV[0]);
                    else
                        result = obj.WithinAttackRadius(-1);
                    break;
                case 4:
                    // Ids 4 to 8, 14 and 15 pass their two values through as raw doubles, so both
                    // values must be present or the node fails.
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckSelfHp(node.parmV[0], node.parmV[1]);
                    break;
                case 5://目标怪物HP范围
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckTargetHp(node.parmV[0], node.parmV[1]);
                    break;
                case 6://自己怪物能量范围
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckSelfEnergy(node.parmV[0], node.parmV[1]);
                    break;
                case 7://目标能量范围
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckTargetEnergy(node.parmV[0], node.parmV[1]);
                    break;
                case 8://目标在距离外
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckDistance(node.parmV[0], node.parmV[1]);
                    break;
                case 9://目标角色职业类型
                    // Without a class value the check is skipped and the node returns true without
                    // calling the component; id 10 below behaves the same way.
                    if (node.parmV != null && node.parmV.Length > 0)
                        result = obj.CheckTargetPlayerClass((int)node.parmV[0]);
                    else
                        result = true;
                    break;
                case 10://目标怪物类型
                    if (node.parmV != null && node.parmV.Length > 0)
                        result = obj.CheckTargetMonsterType((int)node.parmV[0]);
                    else
                        result = true;
                    break;
                case 11://检测在一定范围内的怪
                    if (node.parmV != null && node.parmV.Length > 1)
                    {
                        // The optional third value is narrowed to short; without it the
                        // two-argument overload is used.
                        if (node.parmV.Length > 2)
                            result = obj.CheckEnemyNear((float)node.parmV[0], (int)node.parmV[1], (short)node.parmV[2]);
                        else
                            result = obj.CheckEnemyNear((float)node.parmV[0], (int)node.parmV[1]);
                    }
                    break;
                case 12://判断自身状态
                    if (node.parmV != null && node.parmV.Length > 0)
                        result = obj.CheckStatus((int)node.parmV[0]);
                    break;
                case 13://判断目标防御
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckTargetArmor(node.parmV[0], (int)node.parmV[1]);
                    break;
                case 14: //玩家离主玩家距离
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckMasterDistance(node.parmV[0], node.parmV[1]);
                    break;
                case 15://玩家离主玩家离目标是否同是
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.CheckMasterAndTargetDistance(node.parmV[0], node.parmV[1]);
                    break;
                //Action
                case 51:
                    if (node.parmV != null && node.parmV.Length > 0)
                        result = obj.SelectSkill((int)node.parmV[0]);
                    break;
                case 52://通用攻击
                    // A node that is already started returns false instead of casting again;
                    // BehaviorTree.ProcessChild calls Reset, which clears isStart, each time it
                    // queues an action node.
                    if (node.isStart)
                        result = false;
                    else
                        result = obj.Cast(ref node);
                    break;
                case 53://追踪
                    if (node.parmV != null)
                    {
                        // A null parmV leaves the result false, while an empty array calls Pursue
                        // with no arguments; otherwise the array length picks the overload.
                        if (node.parmV.Length > 3)
                            result = obj.Pursue((float)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2], (int)node.parmV[3]);
                        else if (node.parmV.Length > 2)
                            result = obj.Pursue((float)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.Pursue((float)node.parmV[0], (float)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Pursue((float)node.parmV[0]);
                        else
                            result = obj.Pursue();
                    }
                    break;
                case 54://跟随
                    if (node.parmV != null)
                    {
                        // The first value is narrowed to byte; a null or empty parmV leaves the
                        // result false because there is no zero-argument branch.
                        if (node.parmV.Length > 4)
                            result = obj.Follow((byte)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2], (float)node.parmV[3], (int)node.parmV[4]);
                        else if (node.parmV.Length > 3)
                            result = obj.Follow((byte)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2], (float)node.parmV[3]);
                        else if (node.parmV.Length > 2)
                            result = obj.Follow((byte)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.Follow((byte)node.parmV[0], (float)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Follow((byte)node.parmV[0]);
                    }
                    break;
                case 55://玩家跟随(组)
                    // A null or empty parmV calls FollowOrder with no arguments instead of
                    // failing.
                    if (node.parmV == null || node.parmV.Length < 1)
                        result = obj.FollowOrder();
                    else
                        result = obj.FollowOrder((float)node.parmV[0]);
                    break;
                case 56://场景NPC徘徊
                    if (node.parmV != null)
                    {
                        // The second value is passed on as the raw double without a cast, while
                        // the others are narrowed.
                        if (node.parmV.Length > 5)
                            result = obj.Wander((byte)node.parmV[0], node.parmV[1], (int)node.parmV[2], (float)node.parmV[3], (float)node.parmV[4], (int)node.parmV[5]);
                        else if (node.parmV.Length > 4)
                            result = obj.Wander((byte)node.parmV[0], node.parmV[1], (int)node.parmV[2], (float)node.parmV[3], (float)node.parmV[4]);
                        else if (node.parmV.Length > 3)
                            result = obj.Wander((byte)node.parmV[0], node.parmV[1], (int)node.parmV[2], (float)node.parmV[3]);
                        else if (node.parmV.Length > 2)
                            result = obj.Wander((byte)node.parmV[0], node.parmV[1], (int)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.Wander((byte)node.parmV[0], node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Wander((byte)node.parmV[0]);
                    }
                    break;
                case 57://说话
                    // The text is the first quoted argument from the script. ComputeParms creates
                    // both arrays together for a registered script, so parmV can be empty here
                    // while parmStr holds the text; the optional number becomes the second
                    // argument.
                    if (node.parmV != null && node.parmStr.Length > 0)
                    {
                        if (node.parmV.Length > 0)
                            result = obj.Chat(node.parmStr[0], (float)node.parmV[0]);
                        else
                            result = obj.Chat(node.parmStr[0]);
                    }
                    break;
                case 58://逃跑
                    if (node.parmV != null)
                    {
                        // A null parmV still runs Flee with no arguments, but an empty array
                        // matches no branch and leaves the result false.
                        if (node.parmV.Length > 3)
                            result = obj.Flee((float)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2], (int)node.parmV[3]);
                        else if (node.parmV.Length > 2)
                            result = obj.Flee((float)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.Flee((float)node.parmV[0], (float)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Flee((float)node.parmV[0]);
                    }
                    else
                        result = obj.Flee();
                    break;
                case 59://求援
                    // The optional value is narrowed to int; without it Forhelp runs with no
                    // arguments.
                    if (node.parmV != null && node.parmV.Length > 0)
                        result = obj.Forhelp((int)node.parmV[0]);
                    else
                        result = obj.Forhelp();
                    break;
                case 60://诡辩
                    if (node.parmV != null)
                    {
                        if (node.parmV.Length > 3)
                            result = obj.ForProtest((int)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2], (int)node.parmV[3]);
                        else if (node.parmV.Length > 2)
                            result = obj.ForProtest((int)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.ForProtest((int)node.parmV[0], (float)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.ForProtest((int)node.parmV[0]);
                    }
                    else
                        result = obj.ForProtest();
                    break;
                case 61://召唤
                    if (node.parmV != null)
                    {
                        // A single value summons with 0 as the second argument.
                        if (node.parmV.Length > 1)
                            result = obj.Summon((int)node.parmV[0], (int)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Summon((int)node.parmV[0], 0);
                    }
                    break;
                case 62://随机死亡个数
                    if (node.parmV != null && node.parmV.Length > 1)
                        result = obj.DeadSummon((float)node.parmV[0], (int)node.parmV[1]);
                    break;
                case 63://躲闪
                    if (node.parmV != null)
                    {
                        if (node.parmV.Length > 3)
                            result = obj.Dodge((float)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2], (int)node.parmV[3]);
                        else if (node.parmV.Length > 2)
                            result = obj.Dodge((float)node.parmV[0], (float)node.parmV[1], (float)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.Dodge((float)node.parmV[0], (float)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Dodge((float)node.parmV[0]);
                    }
                    break;
                case 64://消失
                    if (node.parmV != null)
                    {
                        if (node.parmV.Length > 1)
                            result = obj.Dispper((int)node.parmV[0], (int)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Dispper((int)node.parmV[0]);
                    }
                    else
                        result = obj.Dispper();
                    break;
                case 65://战斗跟随
                    if (node.parmV != null && node.parmV.Length > 0)
                        result = obj.CombatStandBy((float)node.parmV[0]);
                    else
                        result = obj.CombatStandBy();
                    break;
                case 66://总返回真
                    result = obj.TrueNode();
                    break;
                case 67://回到出生点
                    result = obj.BackToBorn();
                    break;
                case 68://重置Cd
                    result = obj.ResetCd();
                    break;
                case 69://Hp置范围
                    // Without a value the call gets 0.1 as its argument.
                    if(node.parmV != null && node.parmV.Length > 0)
                        result = obj.SetHp((float)node.parmV[0]);
                    else
                        result = obj.SetHp(0.1f);
                    break;
                case 70://用于触发迷宫提示
                    // The guide trigger is raised on the scene singleton rather than on the AI
                    // component, and the node succeeds whether or not a value was given.
                    if (node.parmV != null &&
                        node.parmV.Length > 0)
                        DomeSceneCore.Instance.GuideTriggerDelegate((int)node.parmV[0]);

                    result = true;
                    break;
                case 71:
                    // Without a value ClearHarted runs with no arguments; a value is narrowed to
                    // byte.
                    if (node.parmV != null && node.parmV.Length > 0)
                        result = obj.ClearHarted((byte)node.parmV[0]);
                    else
                        result = obj.ClearHarted();
                    break;
                case 72://怪物巡逻
                    if (node.parmV != null)
                    {
                        // Here both a null and an empty parmV call Navigate with no arguments.
                        if (node.parmV.Length > 2)
                            result = obj.Navigate((float)node.parmV[0], (float)node.parmV[1], (int)node.parmV[2]);
                        else if (node.parmV.Length > 1)
                            result = obj.Navigate((float)node.parmV[0], (float)node.parmV[1]);
                        else if (node.parmV.Length > 0)
                            result = obj.Navigate((float)node.parmV[0]);
                        else
                            result = obj.Navigate();
                    }
                    else
                        result = obj.Navigate();
                    break;
            }
            // Condition nodes in BehaviorTree return this value to their parent directly; for the
            // id 51 action the value is ignored.
            return result;
        }
    }
}

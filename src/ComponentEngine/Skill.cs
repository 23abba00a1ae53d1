using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 技能: the asset a skill bundle holds, its chain of actions. max_attack_dis is how far the
    /// skill reaches, which aiming and the AI's ranges use; a can_stack skill keeps its combo when
    /// another skill cuts in.
    /// </summary>
    public class Skill : ScriptableObject
    {
        public List<Action> actions = new List<Action>();

        public bool can_stack = false;

        public float max_attack_dis = 3;
    }
}

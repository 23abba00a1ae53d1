using UnityEngine;
using System.Collections.Generic;

namespace ComponentEngine
{
    sealed public class AiNode
    {
        public ActionBase linkAction;
        public BTNode btNode;
    }

    sealed public class ConditionNode
    {
        public bool result;
        public int iNodeId;
    }

    /// <summary>
    /// Tracks angles around an actor, keyed by role id, so that nearby roles can be spread out
    /// around it.
    /// </summary>
    public class AroundPos
    {
        /// <summary>
        /// Positions closer than this distance count as the same slot.
        /// </summary>
        private const float MARGIN = 2f;//临近位置判定距离
        private Transform actor;
        private Dictionary<long, float> allRole;//role id， 角度
        /// <summary>
        /// An angle already in this list is not handed out a second time.
        /// </summary>
        private List<float> allPos;//按顺序排列假如已存在某角度，则不分配

        private Collider selfCollider;
        public AroundPos(Transform tr)
        {
            actor = tr;
            allRole = new Dictionary<long, float>();
            allPos = new List<float>();

            if (actor != null)
            {

            }
        }
    }

}

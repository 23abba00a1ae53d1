using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 移动管理器: moves the units that walk or travel a step each frame and finishes the move
    /// (MoveAction or TravelAction) when the unit arrives.
    /// </summary>
    public sealed class MoveManagerComponent : DomeComponent, DomeSceneUpdateEvent
    {
        private Dictionary<int, KeyValuePair<DomeUnitCore, ActionBase>> moving = new Dictionary<int, KeyValuePair<DomeUnitCore, ActionBase>>();

        public override void Activated()
        {
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
        }

        /// <summary>
        /// unit moves for action from now on, in place of any move it had.
        /// </summary>
        public void AddUnit(DomeUnitCore unit, ActionBase action)
        {
            moving[unit.iRealId] = new KeyValuePair<DomeUnitCore, ActionBase>(unit, action);
        }

        public void RemoveUnit(int realId)
        {
            moving.Remove(realId);
        }

        /// <summary>
        /// Forgets every move; with keep_local_player the local player's goes on.
        /// </summary>
        public void FreeData(bool keep_local_player)
        {
            KeyValuePair<DomeUnitCore, ActionBase> local = default(KeyValuePair<DomeUnitCore, ActionBase>);
            bool keep = keep_local_player && moving.TryGetValue(DomeSceneCore.Instance.LocalPlayerId, out local);
            moving.Clear();
            if (keep)
                moving.Add(DomeSceneCore.Instance.LocalPlayerId, local);
        }

        public void Updated(DomeSceneCore scene)
        {
            if (moving.Count == 0)
                return;
            foreach (KeyValuePair<DomeUnitCore, ActionBase> entry in new List<KeyValuePair<DomeUnitCore, ActionBase>>(moving.Values))
            {
                DomeUnitCore unit = entry.Key;
                // A move that was ended some other way (its time ran out, or it was cut short)
                // is no longer driven.
                if (!unit.IsRunning(entry.Value) || unit.Position == null)
                {
                    RemoveIfSame(unit.iRealId, entry.Value);
                    continue;
                }
                if (unit.Position.MoveToGoal())
                {
                    RemoveIfSame(unit.iRealId, entry.Value);
                    unit.FinishAction(entry.Value);
                }
            }
        }

        void RemoveIfSame(int realId, ActionBase action)
        {
            KeyValuePair<DomeUnitCore, ActionBase> entry;
            if (moving.TryGetValue(realId, out entry) && entry.Value == action)
                moving.Remove(realId);
        }
    }
}

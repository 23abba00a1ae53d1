/*
 * Each fixed update, decides for every unit but the local player whether it is drawn, from its
 * squared distance to the viewer, and turns all its child renderers on or off only when that
 * choice changes. Players also count against a cap, so the order in which the scene lists them
 * decides which players are shown. Units it has turned off are kept in hidden, which is how a
 * change is noticed. Nothing happens until SetViewer gives a viewer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 单位显示管理器: shows only the units near the viewer (the local player). Monsters and
    /// players farther than their hide distance are not drawn, nor players past the first
    /// iMaxShowPlayer; labels are drawn only within fUIShowDistance.
    /// </summary>
    public sealed class UnitDisplayManagerComponent : DomeComponent, DomeSceneFixedUpdateEvent
    {
        /// <summary>
        /// float.MaxValue squares to infinity in the comparisons below, so every unit passes until
        /// Init sets real distances.
        /// </summary>
        private float fMonsterHideDistance = float.MaxValue;
        private float fPlayerHideDistance = float.MaxValue;
        /// <summary>
        /// A negative cap shows every player in range; 0 shows none.
        /// </summary>
        private int iMaxShowPlayer = -1;                //-1 = 不限
        private float fUIShowDistance = float.MaxValue;
        private Transform viewer;
        private List<DomeUnitCore> hidden = new List<DomeUnitCore>();

        public override void Activated()
        {
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
        }

        public void Init(float monster_hide_distance, float player_hide_distance, int max_show_player, float ui_show_distance)
        {
            fMonsterHideDistance = monster_hide_distance;
            fPlayerHideDistance = player_hide_distance;
            iMaxShowPlayer = max_show_player;
            fUIShowDistance = ui_show_distance;
        }

        public void SetViewer(Transform trans)
        {
            viewer = trans;
        }

        public Transform Viewer
        {
            get { return viewer; }
        }

        /// <summary>
        /// Forgets the units it has hidden (their scene is going).
        /// </summary>
        public void Clear()
        {
            hidden.Clear();
        }

        public void FixedUpdated(DomeSceneCore scene)
        {
            if (viewer == null)
                return;
            // Once this reaches iMaxShowPlayer, later players are hidden even when they are near.
            int shown_players = 0;
            foreach (DomeUnitCore unit in scene.GetAllUnitsList())
            {
                if (unit.iRealId == scene.LocalPlayerId || unit.Transform == null)
                    continue;
                float sqr_dis = (unit.Transform.position - viewer.position).sqrMagnitude;
                bool show;
                if (unit.uType == EUnitType.EPlayer)
                {
                    show = sqr_dis <= fPlayerHideDistance * fPlayerHideDistance && (iMaxShowPlayer < 0 || shown_players < iMaxShowPlayer);
                    if (show)
                        ++shown_players;
                }
                else
                {
                    show = sqr_dis <= fMonsterHideDistance * fMonsterHideDistance;
                }
                // True only on a change. For example, a unit not in hidden that should hide gives
                // false == false, and it gets hidden.
                if (show == hidden.Contains(unit))
                {
                    foreach (Renderer renderer in unit.Transform.GetComponentsInChildren<Renderer>())
                    {
                        renderer.enabled = show;
                    }
                    if (show)
                        hidden.Remove(unit);
                    else
                        hidden.Add(unit);
                }
                // A hidden unit never draws labels, whatever its distance.
                if (unit.Draw)
                    unit.Draw.InUiShowDis = show && sqr_dis <= fUIShowDistance * fUIShowDistance;
            }
        }
    }
}

using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 单位构建: makes the unit of a loaded model. Its components come later, with
    /// DomeUnitCore.InitComponent, once its data is set.
    /// </summary>
    public static class DomeUnitBuilder
    {
        public static DomeUnitCore BuildUnit(int realId, int baseId, EUnitType type, short camp, GameObject model)
        {
            DomeUnitCore unit = new DomeUnitCore(model);
            unit.iRealId = realId;
            unit.iBaseId = baseId;
            unit.uType = type;
            unit.bCamp = camp;
            unit.strName = model.name;
            return unit;
        }

        public static DomeUnitCore BuildMonsterUnit(int realId, EUnitType type, short camp, GameObject model, int smallType)
        {
            DomeUnitCore unit = BuildUnit(realId, 0, type, camp, model);
            unit.iSmallType = smallType;
            // A collection (chest, trap, pickup) is given its data and its animations without
            // InitComponent (a trap gets the rest of its parts after), so it has them from here.
            if (type == EUnitType.ECollection)
            {
                unit.AddComponent<CombatPartComponent>();
                unit.AddComponent<ActionComponent>();
            }
            return unit;
        }
    }
}

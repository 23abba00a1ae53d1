/*
 * Pairs a unit with a hatred value and orders such pairs for sorting: higher hatred sorts first,
 * and on equal hatred the unit with the smaller squared distance to the local player sorts first.
 */
using UnityEngine;
using System;

namespace ComponentEngine
{
    sealed public class Hatreder : IComparable
    {
        public DomeUnitCore castUnit;
        public int iHaterd;
        public Hatreder(DomeUnitCore core, int haterd)
        {
            castUnit = core;
            iHaterd = haterd;
        }
        
        public int CompareTo(object obj)
        {
            if (obj is Hatreder)
            {
                Hatreder o = (Hatreder)obj;
                if ((iHaterd == o.iHaterd) &&
                    castUnit != null && castUnit.Position != null &&
                    o.castUnit != null && o.castUnit.Position != null)
                {
                    return castUnit.SqrDisWithLocalPlayer.CompareTo(o.castUnit.SqrDisWithLocalPlayer);
                }
                // The comparison is reversed, so 50 against 30 returns -1 and 50 sorts ahead;
                // equal hatred with a missing unit or position compares as equal.
                return o.iHaterd.CompareTo(iHaterd);
            }
            return 0;
        }
    }
}

using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 命中: one hit landing on unit, from attacker's bullet. When it pushes the unit
    /// (triger_shift) the push runs from shift_start to shift_end.
    /// </summary>
    public class HitHelper
    {
        public DomeUnitCore unit;
        public DomeUnitCore attacker;
        public int attack_number;
        public int bullet_index;
        public Bullet bullet;
        public Emiter emiter;
        public Hit hit;
        public float time;
        public bool triger_shift;
        public Vector3 shift_start;
        public Vector3 shift_end;

        public HitHelper(Hit hit, float time)
        {
            this.hit = hit;
            this.time = time;
        }
    }
}

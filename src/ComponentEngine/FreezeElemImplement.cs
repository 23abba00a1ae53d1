using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 冰冻效果: the unit can neither move nor attack (FreezeAffair), and its pose stays still until
    /// the effect ends.
    /// </summary>
    public sealed class FreezeElemImplement : ElemImplement
    {
        private uint beginFrameo;
        private float start_time;
        private float time;
        private int respect_group;      //趋优级
        private int squeeze_group;      //抢占级
        public FreezeElemImplement(uint begin_frameo, DomeUnitCore unit, FreezeElem elem)
        {
            this.unit = unit;
            beginFrameo = begin_frameo;
            elem_data = elem;
            time = elem.time;
            respect_group = elem.respect_group;
            squeeze_group = elem.squeeze_group;
        }
        public override float Duration
        {
            get
            {
                return this.time;
            }
        }
        public override int TexId
        {
            get
            {
                return ((FreezeElem)elem_data)._tex_id;
            }
        }
        public override void start()
        {
            FreezeAffair affair = new FreezeAffair();
            affair.iBeginFrameno = beginFrameo;
            // Ten logic frames a second, as for the stun: the affair ends time * 10 frames
            // (rounded up) after begin_frameo.
            affair.iExpectedFrameno = beginFrameo + (uint)Mathf.CeilToInt(time * 10);
            unit.AttachAffair(affair, affair.iBeginFrameno, affair.iExpectedFrameno, respect_group, squeeze_group);
            // The pose is held where it is; finish lets the unit go back to idle.
            unit.Action.FreezeAnimation();
            start_time = Time.time;
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            if (Time.time - start_time > time)
                return true;
            return false;
        }

        public override void finish()
        {
            if (unit.Action != null && unit.Action.current_status == ActorStatus.Free)
            {
                unit.Action.PlayIdle(true);
            }
        }
    }
}

using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 沉默效果: the unit cannot attack (SilenceAffair) but can still move.
    /// </summary>
    public sealed class SilenceElemImplement : ElemImplement
    {
        private uint beginFrameo;
        private float start_time;
        private float time;
        private int respect_group;      //趋优级
        private int squeeze_group;      //抢占级
        public SilenceElemImplement(uint begin_frameo, DomeUnitCore unit, SilenceElem elem)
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
                return ((SilenceElem)elem_data)._tex_id;
            }
        }
        public override void start()
        {
            SilenceAffair affair = new SilenceAffair();
            affair.iBeginFrameno = beginFrameo;
            // Ten logic frames a second, as for the stun: the affair ends time * 10 frames
            // (rounded up) after begin_frameo.
            affair.iExpectedFrameno = beginFrameo + (uint)Mathf.CeilToInt(time * 10);
            unit.AttachAffair(affair, affair.iBeginFrameno, affair.iExpectedFrameno, respect_group, squeeze_group);
            start_time = Time.time;
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            if (Time.time - start_time > time)
                return true;
            return false;
        }
    }
}

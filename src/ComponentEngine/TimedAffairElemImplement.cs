using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// An effect run as an affair on the unit for its time, like the stun: the affair ends time * 10
    /// logic frames (rounded up) after begin_frameo, and the two groups decide how it ranks against
    /// other affairs; this class only times its own end and visuals.
    /// </summary>
    public abstract class TimedAffairElemImplement : ElemImplement
    {
        private uint beginFrameo;
        private float start_time;
        private float time;
        private int respect_group;      //趋优级
        private int squeeze_group;      //抢占级
        private int tex_id;
        protected TimedAffairElemImplement(uint begin_frameo, DomeUnitCore unit, BaseElem elem, float time, int respect_group, int squeeze_group, int tex_id)
        {
            this.unit = unit;
            beginFrameo = begin_frameo;
            elem_data = elem;
            this.time = time;
            this.respect_group = respect_group;
            this.squeeze_group = squeeze_group;
            this.tex_id = tex_id;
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
                return tex_id;
            }
        }

        protected abstract AffairBase NewAffair();

        public override void start()
        {
            AffairBase affair = NewAffair();
            affair.iBeginFrameno = beginFrameo;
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

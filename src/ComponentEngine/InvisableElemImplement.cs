using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 隐身效果: for its time the unit fades to see-through and leaves FightManager.Actors, so
    /// nobody aims at it and no bullet hits it. disable_req 1 also ends it when the unit attacks,
    /// 2 when the unit is hurt.
    /// </summary>
    public sealed class InvisableElemImplement : ElemImplement
    {
        private const float INVISABLE_ALPHA = 0.3f;

        private uint iBeginFrameo;
        private float start_time;
        private float time;
        private byte disable_req;
        private bool was_actor;
        private bool broken;

        public InvisableElemImplement(InvisableElem invisableElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = invisableElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            time = invisableElem.time;
            disable_req = invisableElem.disable_req;
        }

        public override float Duration
        {
            get
            {
                return time;
            }
        }
        public override int TexId
        {
            get
            {
                return ((InvisableElem)elem_data)._tex_id;
            }
        }

        public override void start()
        {
            start_time = Time.time;
            was_actor = FightManager.Instance.Actors.Remove(unit);
            if (unit.RoleTransparent != null)
                unit.RoleTransparent.Hide(true, INVISABLE_ALPHA);
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            if (broken)
                return true;
            if (time == -1)
                return false;
            if (Time.time - start_time > time)
                return true;
            return false;
        }

        public override void check(ElemTriggerType type, DomeUnitCore attack, DomeUnitCore target, object[] parms)
        {
            if ((disable_req == 1 && type == ElemTriggerType.EAttack && attack == unit)
                || (disable_req == 2 && type == ElemTriggerType.EHurt && target == unit))
            {
                broken = true;
            }
        }

        public override void finish()
        {
            // Only a unit that was fighting goes back into the list, and only while it is alive.
            if (was_actor && !unit.IsDead && !FightManager.Instance.Actors.Contains(unit))
                FightManager.Instance.Actors.AddLast(unit);
            was_actor = false;
            if (unit.RoleTransparent != null)
                unit.RoleTransparent.Emerge(true);
        }
    }
}

/*
 * Message frame event that carries the reference id of a unit to hold in standby and how long to
 * keep it; both values are set by the constructor.
 */
using ComponentEngine;

namespace ComponentEngine
{
    public class DomeUnitStandbyEvent:DomeMessageFrameEvent
    {
        public int iUnitRefid;
        public int iKeepTime;

        public DomeUnitStandbyEvent(int unit_refid, int keep_time)
        {
            this.iUnitRefid = unit_refid;
            this.iKeepTime = keep_time;
        }

        public void Prepack(DomeMessageFrameBase frame_data, object stack_data)
        {
        }
    }
}

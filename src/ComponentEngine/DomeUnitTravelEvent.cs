/*
 * Message frame event that carries travel data for a unit: reference id, target x and z, speed,
 * scale, an action flag and a stop frame. All are public fields, since the constructor sets none.
 */
using ComponentEngine;
using System;

namespace ComponentEngine
{
    public class DomeUnitTravelEvent : DomeMessageFrameEvent
    {
        public int iUnitRefid;

        public Single fPosX;
        public Single fPosZ;

        public Single fSpeed;
        public Single fScale;

        public int iActionFlag;

        public int iStopFrameno;

        public DomeUnitTravelEvent()
        {
        }

        public void Prepack(DomeMessageFrameBase frame_data, object stack_data)
        {
        }
    }
    
}

/*
 * Message frame event whose constructor takes a unit reference id, a target position and a move
 * type.
 */
using ComponentEngine;
using UnityEngine;

namespace ComponentEngine
{
    public class DomeUnitMoveEvent : DomeMessageFrameEvent
    {
        public DomeUnitMoveEvent(int unit_refid, Vector3 pos,EMoveType type_)
        {
        }

        public void Prepack(DomeMessageFrameBase frame_data, object stack_data)
        {
        }
    }
    
} 

/*
 * Affair subclass whose constructor leaves metainfo at its default values.
 */
namespace ComponentEngine
{
    using UnityEngine;

    public class ShiftAffair : AffairBase
    {
        public ShiftAffair()
        {
            
        }
    }
}

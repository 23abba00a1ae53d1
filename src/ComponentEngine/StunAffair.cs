/*
 * Represents a unit's stun status as an affair with zero respect masks and only the travel bit in
 * its squeeze mask.
 */
namespace ComponentEngine
{
    public class StunAffair : AffairBase
    {
        public StunAffair()
        {
            metainfo.base_type = AffairEnum.kAffairStun;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;
        }
    }
}

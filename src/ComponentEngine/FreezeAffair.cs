/*
 * Represents a unit's freeze status as an affair with zero respect masks and only the travel bit
 * in its squeeze mask.
 */
namespace ComponentEngine
{
    public class FreezeAffair : AffairBase
    {
        public FreezeAffair()
        {
            metainfo.base_type = AffairEnum.kAffairFreeze;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;
        }
    }
}

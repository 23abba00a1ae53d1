/*
 * Represents a unit's shield status as an affair whose respect and squeeze masks are all zero.
 */
namespace ComponentEngine
{
    public class ShieldAffair : AffairBase
    {
        public ShieldAffair()
        {
            metainfo.base_type = AffairEnum.kAffairShield;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = 0;
        }
    }
}

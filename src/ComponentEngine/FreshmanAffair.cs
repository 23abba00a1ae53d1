/*
 * Represents a unit's freshman status as an affair whose respect and squeeze masks are all left at
 * zero.
 */
namespace ComponentEngine
{
    public class FreshmanAffair : AffairBase
    {
        public FreshmanAffair()
        {
            metainfo.base_type = AffairEnum.kAffairFreshman;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = 0;
        }
    }
}

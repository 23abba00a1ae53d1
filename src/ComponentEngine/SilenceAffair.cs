/*
 * Represents a unit's silence status as an affair whose respect and squeeze masks are all zero.
 */
namespace ComponentEngine
{
    public class SilenceAffair : AffairBase
    {
        public SilenceAffair()
        {
            metainfo.base_type = AffairEnum.kAffairSilence;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = 0;
        }
    }
}

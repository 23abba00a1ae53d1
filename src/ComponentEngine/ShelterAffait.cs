/*
 * Represents a unit's shelter status as an affair whose respect and squeeze masks are all zero.
 */
namespace ComponentEngine
{
    public class ShelterAffait : AffairBase
    {
        public ShelterAffait()
        {
            metainfo.base_type = AffairEnum.kAffairShelter;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = 0;
        }
    }
}

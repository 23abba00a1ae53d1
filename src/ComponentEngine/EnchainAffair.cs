/*
 * Represents a unit's enchain status as an affair with zero respect masks whose squeeze mask holds
 * only the travel action bit.
 */
namespace ComponentEngine
{
    public class EnchainAffair : AffairBase
    {
        public EnchainAffair()
        {
            metainfo.base_type = AffairEnum.kAffairEnchain;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;
        }
    }
}

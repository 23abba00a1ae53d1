/*
 * Represents a unit's shock status as an affair with zero respect masks whose squeeze mask covers
 * travel, combat, move and agile-combat actions.
 */
namespace ComponentEngine
{
    public class ShockAffair : AffairBase
    {
        public ShockAffair()
        {
            metainfo.base_type = AffairEnum.kAffairShock;
            metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = ActionEnum.kActionTravel | ActionEnum.kActionCombat | ActionEnum.kActionMove | ActionEnum.kActionAgileCombat;
        }
    }
}

namespace ComponentEngine
{
    /// <summary>
    /// 战斗管理器: each logic frame, ends the actions and affairs of the scene's units whose time is
    /// up (a stun, a standby, a move that took too long...).
    /// </summary>
    public sealed class CombatManagerComponent : DomeComponent, DomeSceneFixedUpdateEvent
    {
        public override void Activated()
        {
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
        }

        public void FixedUpdated(DomeSceneCore scene)
        {
            foreach (DomeUnitCore unit in scene.GetAllUnitsList())
            {
                unit.UpdateYarn((uint)scene.iCurrSelfFrameNumber);
            }
        }
    }
}

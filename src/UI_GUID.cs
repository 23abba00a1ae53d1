/// <summary>
/// Ids of the panels inside the dungeon screen, given to the guide as "open GUI" parameters.
/// The values follow the GUIDef ids of the same panels.
/// </summary>
public enum UI_GUID
{
    EFightInfo = GUIDef.GUI_FightInfoGUI,
    EMonsterInfo = GUIDef.GUI_MonsterInfoGUI,
}

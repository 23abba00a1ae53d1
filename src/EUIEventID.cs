/// <summary>
/// Events that the town panel (UISceneInfoItem) sends to MainGUI.GUIEvent; each equals the
/// MainGUI EVENT_* constant it stands for.
/// </summary>
public enum EUIEventID
{
    /// <summary>MainGUI.EVENT_OPEN_StoreGUI</summary>
    Charge = 103,
    /// <summary>MainGUI.EVENT_OPEN_ArchiveGUI</summary>
    ShowChapterChoose = 104,
    /// <summary>MainGUI.EVENT_OPEN_StrengthenGUI</summary>
    Strengthen = 105,
    /// <summary>MainGUI.EVENT_OPEN_ReformGUI</summary>
    Reform = 106,
    /// <summary>MainGUI.EVENT_FREE_DIAMOND</summary>
    FreeDiamond = 107,
    /// <summary>MainGUI.EVENT_MORE_GAME</summary>
    MoreOnlineGame = 108,
}

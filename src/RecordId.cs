/// <summary>
/// PlayerPrefs keys of the player's record.
/// </summary>
public class RecordId
{
    /// <summary>Set when a record has been created.</summary>
    public const string IS_EXIST_RECORD = "IS_EXIST_RECORD";
    /// <summary>DateTime text of the last save, read to tell whether today is the same day.</summary>
    public const string LAST_EXIT_TIME = "LAST_EXIT_TIME";
    /// <summary>Store purchases: "guid,boughtTimes|…".</summary>
    public const string STORE_STATE = "STORE_STATE";
    /// <summary>Unfinished orders: "uuid|linkId#…".</summary>
    public const string BUY_RECORD = "BUY_RECORD";
    /// <summary>The dungeon run left unfinished (see MySceneManager.LoadContinueLayerDetails).</summary>
    public const string CONTINUE_SCENE_STATE = "CONTINUE_SCENE_STATE";
    /// <summary>The player's position in that run: "x,y,z".</summary>
    public const string CONTINUE_SCENE_DETAITS = "CONTINUE_SCENE_DETAITS";
    /// <summary>The units of that run, joined by '|'.</summary>
    public const string CONTINUE_SCENE_UNIT_DETAILS = "CONTINUE_SCENE_UNIT_DETAILS";
    /// <summary>The ad award (AdGUI): template, count and how many were used.</summary>
    public const string PLAYAD_AWARD_TEMPLATE = "PLAYAD_AWARD_TEMPLATE";
    public const string PLAYAD_AWARD_COUNT = "PLAYAD_AWARD_COUNT";
    public const string PLAYAD_AWARD_USE_COUNT = "PLAYAD_AWARD_USE_COUNT";
}

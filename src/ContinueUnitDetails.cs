using UnityEngine;

/// <summary>
/// One unit of a saved dungeon layer: its nav point, its trigger type (ETriggerType) and the
/// trigger's own values (MySceneManager.SaveContinueLayerDetails writes them).
/// </summary>
public class ContinueUnitDetails
{
    public Vector2 point;
    public int iType;
    /// <summary>The ','-separated values after '#', or an empty array.</summary>
    public string[] parms;
}

using UnityEngine;

/// <summary>
/// A list of strings kept as an asset: a skinned part's bundle holds the names of the bones its
/// mesh is bound to as the asset "bonenames".
/// </summary>
public class StringHolder : ScriptableObject
{
    public string[] content;
}

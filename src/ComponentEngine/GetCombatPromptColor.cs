using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// GUI hook: the colour of a floating combat number of a kind.
    /// </summary>
    public delegate Color GetCombatPromptColor(int type);
}

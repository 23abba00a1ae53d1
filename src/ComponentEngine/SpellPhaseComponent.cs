/*
 * Sealed component type that adds no members to DomeComponent.
 */
using UnityEngine;
using ComponentEngine;

namespace ComponentEngine
{
    public sealed class SpellPhaseComponent : DomeComponent
    {
    }
}

// Stands in for Unity's Matrix4x4: the game only saves and restores GUI.matrix with it.
namespace UnityEngine
{
    public struct Matrix4x4
    {
    }
}

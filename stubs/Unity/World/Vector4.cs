// Stands in for Unity's Vector4: the game only names it as a stack's element type.
namespace UnityEngine
{
    public struct Vector4
    {
    }
}

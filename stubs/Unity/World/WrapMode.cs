// Stands in for Unity's WrapMode: how an animation ends.
namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2
    }
}

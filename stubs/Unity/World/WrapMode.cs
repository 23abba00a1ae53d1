// Stands in for Unity's WrapMode: how an animation ends.
namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }
}

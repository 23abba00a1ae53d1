// Stands in for Unity's CollisionFlags: which side of a CharacterController touched something in Move.
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Below = 4
    }
}

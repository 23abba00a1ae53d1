// Stands in for Unity's Light: only its colour is set.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; }
    }
}

// Stands in for Unity's UnityEngine.UI layout components: LayoutElement, LayoutGroup, HorizontalOrVerticalLayoutGroup, VerticalLayoutGroup.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;

        public float minHeight { get; set; } = -1f;
    }

    /// <summary>
    /// Holds settings only; unlike Unity, no children get laid out.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}

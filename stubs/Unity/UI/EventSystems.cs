// Stands in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, drag and drop handlers, BaseRaycaster).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    // The object Unity's boot scene holds; a test or the host drives a drag by calling the handlers
    // (OnBeginDrag, OnDrag, OnDrop, OnEndDrag) with a PointerEventData, as Unity's EventSystem does.
    public class EventSystem : UIBehaviour
    {
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        // Screen position of the pointer, in pixels.
        public Vector2 position { get; set; }

        // The object under the pointer.
        public GameObject pointerEnter { get; set; }

        // The camera of the canvas the press hit; the game's canvases are Screen Space - Overlay, which have none.
        public Camera pressEventCamera { get; }
    }
}

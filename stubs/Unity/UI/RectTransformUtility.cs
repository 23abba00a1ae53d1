// Stands in for Unity's UnityEngine.RectTransformUtility: screen points against a RectTransform's rect, as plain geometry.
namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 localPoint;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint) && rect.rect.Contains(localPoint);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
                return false;
            // Undoes position, rotation and lossyScale in turn, not the full world-to-local matrix
            // that Unity's InverseTransformPoint uses, so the result can differ from Unity's under
            // a rotated parent with uneven scale.
            Vector3 local = Quaternion.Inverse(rect.rotation) * (worldPoint - rect.position);
            Vector3 scale = rect.lossyScale;
            localPoint = new Vector2(local.x / scale.x, local.y / scale.y);
            return true;
        }

        // Where the pointer's ray meets the rect's plane. Without a camera (a Screen Space - Overlay canvas)
        // world units are screen pixels and the ray runs along +z from z = -100.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
            Vector3 direction = Vector3.forward;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                origin = ray.origin;
                direction = ray.direction;
            }
            Vector3 normal = rect.rotation * -Vector3.forward;
            float along = Vector3.Dot(direction, normal);
            if (Mathf.Abs(along) < 1e-6f)
                return false;
            float distance = Vector3.Dot(rect.position - origin, normal) / along;
            if (distance <= 0f)
                return false;
            worldPoint = origin + distance * direction;
            return true;
        }
    }
}

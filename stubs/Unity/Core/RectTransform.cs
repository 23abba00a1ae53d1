// Stands in for Unity's UnityEngine.RectTransform: a UI transform with a size; anchored at its parent's centre.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// The rectangle in local space, pivot in the middle.
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        /// The rect's corners in world space: bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            Vector2 p = parent is RectTransform r ? r.sizeDelta : new Vector2(0, 0);
            Vector2 a = anchoredPosition;
            if (edge == Edge.Left || edge == Edge.Right)
            {
                sizeDelta = new Vector2(size, sizeDelta.y);
                a.x = edge == Edge.Left ? -p.x / 2 + inset + size / 2 : p.x / 2 - inset - size / 2;
            }
            else
            {
                sizeDelta = new Vector2(sizeDelta.x, size);
                a.y = edge == Edge.Bottom ? -p.y / 2 + inset + size / 2 : p.y / 2 - inset - size / 2;
            }
            anchoredPosition = a;
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}

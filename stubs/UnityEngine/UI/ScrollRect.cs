// Stand-in for UnityEngine.UI.ScrollRect: no inertia or dragging; normalized positions are computed from and move the content rect, as in Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        /// <summary>
        /// Does nothing, as no velocity is kept; in Unity it zeroes the scroll velocity.
        /// </summary>
        public void StopMovement() { }

        RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        // Content bounds along one axis, in the view rect's local space.
        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect v = viewRect.rect, c = content.rect;
            viewMin = axis == 0 ? v.xMin : v.yMin;
            viewSize = axis == 0 ? v.width : v.height;
            Vector3 a = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMin, c.yMin, 0f)));
            Vector3 b = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMax, c.yMax, 0f)));
            float lo = axis == 0 ? Mathf.Min(a.x, b.x) : Mathf.Min(a.y, b.y), hi = axis == 0 ? Mathf.Max(a.x, b.x) : Mathf.Max(a.y, b.y);
            contentMin = lo;
            contentSize = hi - lo;
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            float delta = viewMin - value * (contentSize - viewSize) - contentMin;
            if (Mathf.Abs(delta) < 0.001f) return;
            // The shift is made in the view's space and carried into the content parent's space.
            Vector3 shift = axis == 0 ? new Vector3(delta, 0f, 0f) : new Vector3(0f, delta, 0f);
            Transform parent = content.parent;
            Vector3 world = viewRect.TransformVector(shift);
            content.localPosition += parent != null ? parent.InverseTransformVector(world) : world;
        }
    }
}

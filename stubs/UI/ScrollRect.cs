// Stand-in for UnityEngine.UI.ScrollRect: normalized positions computed from the content and viewport rects (setting
// them moves the content), a drag moves the content along the allowed axes, and onValueChanged fires in LateUpdate
// after the content moved. No inertia or elasticity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector3 _previousContentPosition;

        public RectTransform content;

        public RectTransform viewport;

        public bool horizontal = true;

        public bool vertical = true;

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private RectTransform ViewRect
        {
            get { return viewport != null ? viewport : (RectTransform)transform; }
        }

        /// <summary>0 when the content's low edge is at the view's low edge, 1 when its high edge is at the view's high edge.</summary>
        private float GetNormalizedPosition(int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Extent(ViewRect, axis, out viewMin, out viewSize);
            Extent(content, axis, out contentMin, out contentSize);
            if (contentSize <= viewSize)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Extent(ViewRect, axis, out viewMin, out viewSize);
            Extent(content, axis, out contentMin, out contentSize);
            float offset = viewMin - value * (contentSize - viewSize) - contentMin;
            if (System.Math.Abs(offset) > 0.01f)
            {
                var position = content.position;
                if (axis == 0)
                {
                    position.x += offset;
                }
                else
                {
                    position.y += offset;
                }
                content.position = position;
                // Both velocity axes are zeroed here, while Unity's ScrollRect zeroes only the
                // axis being set.
                velocity = new Vector2(0f, 0f);
            }
        }

        private static void Extent(RectTransform rect, int axis, out float min, out float size)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float a = axis == 0 ? corners[0].x : corners[0].y;
            float b = axis == 0 ? corners[2].x : corners[2].y;
            min = System.Math.Min(a, b);
            size = System.Math.Abs(b - a);
        }

        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            var position = content.position;
            // Only movement of the content is watched here, whereas Unity's ScrollRect also fires
            // onValueChanged when the view or content bounds change.
            if (position.x != _previousContentPosition.x || position.y != _previousContentPosition.y)
            {
                _previousContentPosition = position;
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // A drag with any mouse button moves the content here, while Unity's ScrollRect
            // ignores drags not made with the left button.
            if (!IsActive() || content == null)
            {
                return;
            }
            var position = content.position;
            if (horizontal)
            {
                position.x += eventData.delta.x;
            }
            if (vertical)
            {
                position.y += eventData.delta.y;
            }
            content.position = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}

// Stands in for UnityEngine.UI.ScrollRect: content/viewport, scroll state, normalized position moves the content, drags move it by their delta.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public void StopMovement() { m_Velocity = Vector2.zero; }

        RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;
        // How far the content reaches past the view (content anchored at the view's top left).
        float Hidden(int axis)
        {
            if (m_Content == null) return 0;
            Rect c = m_Content.rect, v = viewRect.rect;
            return axis == 0 ? c.width - v.width : c.height - v.height;
        }
        // 0 is the left/bottom end, 1 the right/top end; a content that fits reads 0.
        public float horizontalNormalizedPosition
        {
            get { float h = Hidden(0); return h > 0 ? -m_Content.anchoredPosition.x / h : 0; }
            set { SetNormalizedPosition(value, 0); }
        }
        public float verticalNormalizedPosition
        {
            get { float h = Hidden(1); return h > 0 ? 1 - m_Content.anchoredPosition.y / h : 0; }
            set { SetNormalizedPosition(value, 1); }
        }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            float h = Hidden(axis);
            if (h <= 0) return;
            Vector2 p = m_Content.anchoredPosition;
            if (axis == 0) p.x = -value * h; else p.y = (1 - value) * h;
            SetContentAnchoredPosition(p);
        }
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position == m_Content.anchoredPosition) return;
            m_Content.anchoredPosition = position;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { if (IsActive()) m_Velocity = Vector2.zero; }
        /// <summary>
        /// Unity converts the pointer into the view's local space, so canvas scale counts, reacts
        /// only to the left button, and by default lets the content stretch elastically past its
        /// ends. Here the raw screen delta of any button is added with no limit, and velocity is
        /// never set, so inertia has no effect.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { if (IsActive() && m_Content != null) SetContentAnchoredPosition(m_Content.anchoredPosition + eventData.delta); }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}

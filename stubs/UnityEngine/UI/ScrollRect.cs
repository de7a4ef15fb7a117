// Stand-in for UnityEngine.UI.ScrollRect (the Unity engine is not available here): the normalized
// positions read from and move the content's anchoredPosition against the viewport's size, for
// the usual content anchored at the viewport's top left; a drag moves the content by its delta.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        /// <summary>
        /// Movement type, elasticity, inertia, deceleration rate and scroll sensitivity are only
        /// stored here. Unity's ScrollRect uses them to clamp or spring the content back, to glide
        /// it after a drag and to scroll by the wheel, and this stub does none of that.
        /// </summary>
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private bool m_Dragging;

        protected ScrollRect() { }

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        /// <summary>
        /// Unity's ScrollRect also subscribes to a scrollbar set here and keeps it in step with the
        /// content; this stub only stores it.
        /// </summary>
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        private RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        /// <summary>How much longer than the view the content is along the axis (0 x, 1 y).</summary>
        private float Hidden(int axis)
        {
            var contentSize = m_Content.rect.size;
            var viewSize = viewRect.rect.size;
            return axis == 0 ? contentSize.x - viewSize.x : contentSize.y - viewSize.y;
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        /// <summary>0 with the content's left edge at the view's left, 1 scrolled fully to the right.</summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                if (m_Content == null) return 0f;
                float hidden = Hidden(0), x = m_Content.anchoredPosition.x;
                if (hidden <= 0f || Mathf.Approximately(hidden, 0f)) return x < 0f ? 1f : 0f;
                return -x / hidden;
            }
            set { SetNormalizedPosition(value, 0); }
        }

        /// <summary>1 with the content's top edge at the view's top, 0 scrolled fully to the bottom.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                if (m_Content == null) return 0f;
                float hidden = Hidden(1), y = m_Content.anchoredPosition.y;
                if (hidden <= 0f || Mathf.Approximately(hidden, 0f)) return hidden - y > 0f ? 1f : 0f;
                return 1f - y / hidden;
            }
            set { SetNormalizedPosition(value, 1); }
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            float hidden = Hidden(axis);
            var position = m_Content.anchoredPosition;
            float target = axis == 0 ? -value * hidden : (1f - value) * hidden;
            float current = axis == 0 ? position.x : position.y;
            if (Mathf.Abs(current - target) <= 0.01f) return;
            m_Content.anchoredPosition = axis == 0 ? new Vector2(target, position.y) : new Vector2(position.x, target);
            m_Velocity = axis == 0 ? new Vector2(0f, m_Velocity.y) : new Vector2(m_Velocity.x, 0f);
            // This stub raises the event at once on each change, while Unity's ScrollRect raises
            // onValueChanged from LateUpdate, once in each frame in which the content moved.
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_Velocity = Vector2.zero;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            var delta = eventData.delta;
            if (!m_Horizontal) delta.x = 0f;
            if (!m_Vertical) delta.y = 0f;
            if (delta == Vector2.zero) return;
            // This stub adds the raw screen delta. Unity converts the pointer into the content's
            // local space and, unless movement is unrestricted, holds the content or pulls it back
            // at the bounds.
            m_Content.anchoredPosition += delta;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}

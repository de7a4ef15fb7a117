// Stand-in for UnityEngine.UI.Slider (the Unity engine is not available here): value kept between
// minValue and maxValue (whole if wholeNumbers), raising onValueChanged on a change; a press and a drag
// set the value at the pointer's point along the slider's rect.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        protected Slider() { }

        /// <summary>
        /// Fill and handle are never laid out here; Unity's Slider moves their anchors to match the
        /// value on each change.
        /// </summary>
        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }

        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value, true); } }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        /// <summary>A press puts the value at the pointer's point along the track, the slider's own rect.</summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            base.OnPointerDown(eventData);
            // Unity's Slider ignores buttons other than the left for a press and for a drag, and
            // it keeps the pointer's offset when the press lands on the handle. This stub follows
            // the pointer for any button.
            FollowPointer(eventData.position);
        }

        /// <summary>A drag moves the value with the pointer along the track.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) FollowPointer(eventData.position);
        }

        private void FollowPointer(Vector2 screenPoint)
        {
            var track = transform as RectTransform;
            Vector2 local;
            // A null camera fits only a Screen Space Overlay canvas; Unity passes the event's
            // camera here.
            if (track == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(track, screenPoint, null, out local)) return;
            bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
            float length = horizontal ? track.rect.width : track.rect.height;
            if (length <= 0f) return;
            float along = Mathf.Clamp01((horizontal ? local.x - track.rect.xMin : local.y - track.rect.yMin) / length);
            normalizedValue = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom ? 1f - along : along;
        }

        private float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(newValue) : newValue;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }
    }
}

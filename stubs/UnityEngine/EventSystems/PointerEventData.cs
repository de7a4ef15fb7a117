// Stand-in for UnityEngine.EventSystems.PointerEventData (the Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>A touch or mouse event: where the pointer is, what it pressed, entered and drags.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickTime = 0f;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        private GameObject press;

        /// <summary>The object that received the press; setting it keeps the previous one as lastPress.</summary>
        public GameObject pointerPress
        {
            get { return press; }
            set
            {
                if (press == value) return;
                lastPress = press;
                press = value;
            }
        }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }

        /// <summary>
        /// Unity's PointerEventData.ToString lists more fields, each on its own line, while this
        /// stub gives a shorter single-line summary.
        /// </summary>
        public override string ToString()
        {
            return "Position: " + position + " delta: " + delta + " pointerEnter: " + pointerEnter + " pointerPress: " + pointerPress
                + " pointerDrag: " + pointerDrag + " eligibleForClick: " + eligibleForClick + " clickCount: " + clickCount;
        }
    }
}

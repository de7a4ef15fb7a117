// Part of the Unity engine stand-in (no Unity type): the host's pointer. The player program and the
// tests press, release and click UI objects through it, the way Unity's event system turns a touch
// on an object into its handlers' events (bubbling to the first parent that handles each event).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        private const float DoubleClickTime = 0.3f;

        private static PointerEventData pressData;
        private static GameObject lastClicked;
        private static float lastClickTime = float.NegativeInfinity;
        private static int lastClickCount;

        static PointerInput()
        {
            EngineHost.Resetting += () =>
            {
                pressData = null;
                lastClicked = null;
                lastClickTime = float.NegativeInfinity;
                lastClickCount = 0;
            };
        }

        /// <summary>True between a PointerDown and its PointerUp.</summary>
        public static bool IsPressed { get { return pressData != null; } }

        /// <summary>The data of the press in progress, or null.</summary>
        public static PointerEventData CurrentPress { get { return pressData; } }

        /// <summary>The screen position the host's pointer uses for an object: its transform's x and y.</summary>
        public static Vector2 ScreenPosition(GameObject target)
        {
            return target == null ? Vector2.zero : (Vector2)target.transform.position;
        }

        /// <summary>
        /// Presses the pointer on the object: pointer enter, pointer down (to the object or its nearest
        /// parent with a handler) and the potential drag. Returns the object that took the press, or null.
        /// </summary>
        public static GameObject PointerDown(GameObject target) { return PointerDown(target, ScreenPosition(target)); }

        public static GameObject PointerDown(GameObject target, Vector2 position)
        {
            if (pressData != null) PointerUp(pressData.pointerCurrentRaycast.gameObject, pressData.position);
            var data = new PointerEventData(EventSystem.current)
            {
                pointerId = 0,
                button = PointerEventData.InputButton.Left,
                position = position,
                pressPosition = position,
                delta = Vector2.zero,
                eligibleForClick = true,
                useDragThreshold = true,
                dragging = false,
            };
            var hit = new RaycastResult { gameObject = target, screenPosition = position };
            data.pointerCurrentRaycast = hit;
            data.pointerPressRaycast = hit;
            pressData = data;
            Input.PointerPressed(position);
            if (target == null || !target.activeInHierarchy) return null;

            Enter(data, target);

            var eventSystem = EventSystem.current;
            var selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
            if (eventSystem != null && selectable != eventSystem.currentSelectedGameObject) eventSystem.SetSelectedGameObject(null, data);

            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            float now = Time.unscaledTime;
            data.clickCount = pressed != null && pressed == lastClicked && now - lastClickTime < DoubleClickTime ? lastClickCount + 1 : 1;
            data.clickTime = now;
            data.pointerPress = pressed;
            data.rawPointerPress = target;

            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            return pressed;
        }

        /// <summary>
        /// Releases the press over the object: pointer up to the object that took the press, then the
        /// click when the release is over that same object's click handler, then pointer exit.
        /// True if a click was delivered. Does nothing without a press in progress.
        /// </summary>
        public static bool PointerUp(GameObject target) { return PointerUp(target, ScreenPosition(target)); }

        public static bool PointerUp(GameObject target, Vector2 position)
        {
            var data = pressData;
            if (data == null) return false;
            pressData = null;
            data.delta = position - data.position;
            data.position = position;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = position };
            Input.PointerReleased(position);

            bool clicked = false;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                clicked = ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                lastClicked = data.pointerPress;
                lastClickTime = data.clickTime;
                lastClickCount = data.clickCount;
            }
            else if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;

            Exit(data);
            return clicked;
        }

        /// <summary>Pointer down and up on the object at once, as a tap: true if a click was delivered (a Button's onClick runs).</summary>
        public static bool Click(GameObject target)
        {
            PointerDown(target);
            return PointerUp(target);
        }

        /// <summary>
        /// Moves the pressed pointer onto the object: the first move begins the drag of the object that
        /// took the potential drag (it is no longer a click), each move is a drag event. Does nothing without a press.
        /// </summary>
        public static void PointerMove(GameObject target) { PointerMove(target, ScreenPosition(target)); }

        public static void PointerMove(GameObject target, Vector2 position)
        {
            var data = pressData;
            if (data == null) return;
            data.delta = position - data.position;
            data.position = position;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = position };
            if (data.pointerDrag == null) return;
            if (!data.dragging) { data.dragging = true; data.eligibleForClick = false; ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler); }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        /// <summary>Presses the object, holds it for the seconds, moves onto the other object and releases there: a drag and drop.</summary>
        public static void Drag(GameObject from, GameObject to, float hold = 1f)
        {
            PointerDown(from);
            EngineHost.RunFor(hold);
            PointerMove(to);
            PointerUp(to);
        }

        /// <summary>
        /// Types into the input field on the object (or its first one below it): the text replaces the
        /// field's text (onValueChanged), then editing ends (onEndEdit). False if there is no field.
        /// </summary>
        public static bool Type(GameObject target, string text)
        {
            if (target == null) return false;
            var field = target.GetComponent<InputField>() ?? target.GetComponentInChildren<InputField>();
            if (field == null) return false;
            field.EnterText(text);
            return true;
        }

        private static void Enter(PointerEventData data, GameObject target)
        {
            data.pointerEnter = target;
            for (var t = target.transform; t != null; t = t.parent)
            {
                var go = t.gameObject;
                if (data.hovered.Contains(go)) continue;
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(go);
            }
        }

        private static void Exit(PointerEventData data)
        {
            var hovered = new List<GameObject>(data.hovered);
            data.hovered.Clear();
            foreach (var go in hovered) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            data.pointerEnter = null;
        }
    }
}

// Stand-in for UnityEngine.EventSystems.ExecuteEvents (the Unity engine is not available here):
// delivers an event to the handler components of an object, or of the first parent that has one.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            var result = data as T;
            if (result == null) throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
            return result;
        }

        private static readonly EventFunction<IPointerEnterHandler> s_PointerEnter = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerExitHandler> s_PointerExit = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerDownHandler> s_PointerDown = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerUpHandler> s_PointerUp = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerClickHandler> s_PointerClick = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IInitializePotentialDragHandler> s_InitializePotentialDrag = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IBeginDragHandler> s_BeginDrag = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IDragHandler> s_Drag = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IEndDragHandler> s_EndDrag = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IDropHandler> s_Drop = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IScrollHandler> s_Scroll = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IUpdateSelectedHandler> s_UpdateSelected = (h, d) => h.OnUpdateSelected(d);
        private static readonly EventFunction<ISelectHandler> s_Select = (h, d) => h.OnSelect(d);
        private static readonly EventFunction<IDeselectHandler> s_Deselect = (h, d) => h.OnDeselect(d);
        private static readonly EventFunction<ISubmitHandler> s_Submit = (h, d) => h.OnSubmit(d);
        private static readonly EventFunction<ICancelHandler> s_Cancel = (h, d) => h.OnCancel(d);

        /// <summary>
        /// Unity's ExecuteEvents also offers moveHandler for IMoveHandler, but this stub has no
        /// such property, so move events cannot be sent through it.
        /// </summary>
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return s_PointerEnter; } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return s_PointerExit; } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_PointerDown; } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return s_PointerUp; } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClick; } }
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return s_InitializePotentialDrag; } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return s_BeginDrag; } }
        public static EventFunction<IDragHandler> dragHandler { get { return s_Drag; } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return s_EndDrag; } }
        public static EventFunction<IDropHandler> dropHandler { get { return s_Drop; } }
        public static EventFunction<IScrollHandler> scrollHandler { get { return s_Scroll; } }
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get { return s_UpdateSelected; } }
        public static EventFunction<ISelectHandler> selectHandler { get { return s_Select; } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return s_Deselect; } }
        public static EventFunction<ISubmitHandler> submitHandler { get { return s_Submit; } }
        public static EventFunction<ICancelHandler> cancelHandler { get { return s_Cancel; } }

        /// <summary>
        /// The components of an active object that handle T: every one that is not a Behaviour, and
        /// the Behaviours that are active and enabled.
        /// </summary>
        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var result = new List<T>();
            if (target == null || !target.activeInHierarchy) return result;
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T handler)) continue;
                var behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
                result.Add(handler);
            }
            return result;
        }

        /// <summary>Calls the functor on each handler of the target; an exception is logged, as Unity does. True if any handled it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>Executes on the object or, failing that, on the nearest parent that handles T; returns the object that handled it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        /// <summary>The object or nearest parent that handles T, or null.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }
}

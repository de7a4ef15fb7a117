// Stand-in for UnityEngine.UI.Selectable (the Unity engine is not available here): interactable
// (also off under a CanvasGroup that is not), selection through the event system, and the state
// transitions applied as values (tint, sprite swap, animator trigger).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Selected = 3, Disabled = 4 }

        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        private bool isPointerInside;
        private bool isPointerDown;
        private bool hasSelection;

        protected Selectable() { }

        public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; OnSetProperty(); } }
        public AnimationTriggers animationTriggers { get { return m_AnimationTriggers; } set { m_AnimationTriggers = value; OnSetProperty(); } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var eventSystem = EventSystem.current;
                if (!m_Interactable && eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
                    eventSystem.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        /// <summary>The target graphic as an Image (the editor sets a new button's target to its own Image).</summary>
        public Image image { get { return (m_TargetGraphic ?? (m_TargetGraphic = GetComponent<Image>())) as Image; } set { m_TargetGraphic = value; } }

        public Animator animator { get { return GetComponent<Animator>(); } }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        /// <summary>Interactable, and every CanvasGroup above allows interaction (up to one that ignores its parents).</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var eventSystem = EventSystem.current;
            hasSelection = eventSystem != null && eventSystem.currentSelectedGameObject == gameObject;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            // Unity's Selectable clears the look here instead of taking the Normal state: it sets
            // a white tint, removes the override sprite or fires the normal trigger. This stub
            // uses the normal colour times the multiplier.
            DoStateTransition(SelectionState.Normal, true);
            base.OnDisable();
        }

        private void OnSetProperty()
        {
            if (gameObject != null && gameObject.activeInHierarchy) DoStateTransition(currentSelectionState, false);
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive()) return;
            DoStateTransition(currentSelectionState, false);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (gameObject == null || !gameObject.activeInHierarchy) return;
            switch (m_Transition)
            {
                case Transition.ColorTint:
                    if (m_TargetGraphic != null)
                        m_TargetGraphic.CrossFadeColor(StateColor(state) * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
                    break;
                case Transition.SpriteSwap:
                    if (image != null) image.overrideSprite = StateSprite(state);
                    break;
                case Transition.Animation:
                    var a = animator;
                    var trigger = StateTrigger(state);
                    // Unity's Selectable also resets the other state triggers before setting this
                    // one and skips an animator with no bound playables; this stub only sets the
                    // trigger.
                    if (a != null && a.isActiveAndEnabled && !string.IsNullOrEmpty(trigger)) a.SetTrigger(trigger);
                    break;
            }
        }

        private Color StateColor(SelectionState state)
        {
            switch (state)
            {
                case SelectionState.Highlighted: return m_Colors.highlightedColor;
                case SelectionState.Pressed: return m_Colors.pressedColor;
                case SelectionState.Selected: return m_Colors.selectedColor;
                case SelectionState.Disabled: return m_Colors.disabledColor;
                default: return m_Colors.normalColor;
            }
        }

        private Sprite StateSprite(SelectionState state)
        {
            switch (state)
            {
                case SelectionState.Highlighted: return m_SpriteState.highlightedSprite;
                case SelectionState.Pressed: return m_SpriteState.pressedSprite;
                case SelectionState.Selected: return m_SpriteState.selectedSprite;
                case SelectionState.Disabled: return m_SpriteState.disabledSprite;
                default: return null;
            }
        }

        private string StateTrigger(SelectionState state)
        {
            if (m_AnimationTriggers == null) return null;
            switch (state)
            {
                case SelectionState.Highlighted: return m_AnimationTriggers.highlightedTrigger;
                case SelectionState.Pressed: return m_AnimationTriggers.pressedTrigger;
                case SelectionState.Selected: return m_AnimationTriggers.selectedTrigger;
                case SelectionState.Disabled: return m_AnimationTriggers.disabledTrigger;
                default: return m_AnimationTriggers.normalTrigger;
            }
        }

        /// <summary>Makes this the event system's selected object.</summary>
        public virtual void Select()
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null || eventSystem.alreadySelecting) return;
            eventSystem.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var eventSystem = EventSystem.current;
            // Unity's Selectable selects on a press only when its navigation mode is not None;
            // this stub has no navigation and always selects when interactable.
            if (IsInteractable() && eventSystem != null) eventSystem.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }
    }
}

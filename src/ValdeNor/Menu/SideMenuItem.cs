/*
 * Base for side-menu buttons. A subclass puts the click action in content, and the Animator is
 * driven with the Button's own normal and disabled trigger names, so the button's look follows its
 * interactable state. After a click the menu hides unless isOnClickHide is cleared.
 */
using VELBEVEX.Network;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

namespace ValdeNor.Menu
{
    public abstract partial class SideMenuItem : MonoBehaviour
    {
        [SerializeField]
        protected SideMenu sideMenu;
        [SerializeField]
        private int priority;

        [SerializeField]
        protected Button button;

        protected System.Action content = null;

        Animator animator;

        protected bool isOnClickHide = true;

        public int Priority
        {
            get
            {
                return this.priority;
            }
        }

        /// <summary>
        /// The disabled trigger and interactable = false are set together, so the button's look and
        /// its input stay matched.
        /// </summary>
        protected void ChangeButtonAnim(bool isActive)
        {
            string triggerName = isActive ? this.button.animationTriggers.normalTrigger : this.button.animationTriggers.disabledTrigger;
            this.animator.SetTrigger(triggerName);

            button.interactable = isActive;
        }

        protected void HideMenu()
        {
            sideMenu.Hide();

            this.animator.SetTrigger(this.button.animationTriggers.normalTrigger);
        }

        #region Button Event

        /// <summary>
        /// With no content set, a click does nothing and the menu stays open.
        /// </summary>
        private void SideMenuButtonClick(Unit _)
        {
            if (content != null)
            {
                this.content();

                if (isOnClickHide)
                {
                    this.sideMenu.Hide();

                    this.animator.SetTrigger(this.button.animationTriggers.normalTrigger);
                }
            }
        }

        /// <summary>
        /// Only an interactable button returns to normal on release, so a disabled one keeps its
        /// disabled look.
        /// </summary>
        private void OnPointerUp(PointerEventData data)
        {
            if (button.interactable)
            {
                this.animator.SetTrigger(this.button.animationTriggers.normalTrigger);
            }
        }

        #endregion
    }
}

using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace ValdeNor.Menu
{
    public abstract partial class SideMenuItem
    {
        /// <summary>
        /// Takes the item's animator and joins the button's click and pointer up to the handlers.
        /// Subclasses set content after calling this.
        /// </summary>
        protected virtual void Start()
        {
            this.animator = this.button.GetComponent<Animator>();

            this.button.OnClickAsObservable().Subscribe(SideMenuButtonClick).AddTo(this);
            this.button.OnPointerUpAsObservable().Subscribe(OnPointerUp).AddTo(this);
        }
    }
}

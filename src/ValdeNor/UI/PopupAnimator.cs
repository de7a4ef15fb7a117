/*
 * Plays a popup's open or close animation through an Animator trigger and reports when it ends as
 * an observable. Animate activates the object, disables input, fires the trigger, then watches
 * layer 0 until the state named like the trigger reaches normalizedTime 1. At that point it
 * restores input, leaves the object active only after opening, clears IsPlaying and notifies
 * OnOpen or OnClose. Close first hands the canvas sorting order back to PopupManager.
 */
using System;
using UniRx;
using UnityEngine;

namespace ValdeNor.UI
{
    [RequireComponent(typeof(Animator))]
    public class PopupAnimator : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }

        [SerializeField] Animator animator = null;
        [SerializeField] Canvas canvas = null;
        [SerializeField] CanvasGroup canvasGroup = null;

        UniRx.Subject<UniRx.Unit> onOpen = new UniRx.Subject<UniRx.Unit>();
        UniRx.Subject<UniRx.Unit> onClose = new UniRx.Subject<UniRx.Unit>();

        /// <summary>
        /// Each read wraps the current subject, so a subscription made before one open does not see
        /// later opens and must be taken again.
        /// </summary>
        public IObservable<UniRx.Unit> OnOpen
        {
            get { return this.onOpen.AsObservable(); }
        }

        public IObservable<UniRx.Unit> OnClose
        {
            get { return this.onClose.AsObservable(); }
        }

        public IObservable<UniRx.Unit> Open()
        {
            return this.Animate(true);
        }

        public IObservable<UniRx.Unit> Close()
        {
            Game.Require.DontDestroy<PopupManager>.Instance.RemoveOrderList(this.canvas.sortingOrder);
            return this.Animate(false);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        IObservable<UniRx.Unit> Animate(bool isOpen)
        {
            // Needed even for Close, because an Animator on an inactive object does not advance.
            this.gameObject.SetActive(true);

            if (this.canvasGroup != null)
            {
                this.canvasGroup.interactable = false;
            }

            var trigger = isOpen ? "Open" : "Close";

            this.IsPlaying = true;

            this.animator.SetTrigger(trigger);
            // Offsets slowed time: at timeScale 0.5 the speed is set to 2. At timeScale 1
            // or above, or at 0, speed resets to 1.
            this.animator.speed = (0f < Time.timeScale && 1f > Time.timeScale)
                ? 1f / Time.timeScale
                : 1f;
            // Completion depends on the controller's layer-0 states being named exactly "Open" and
            // "Close", like the triggers.
            var result = this.animator.ObserveEveryValueChanged(x => x.GetCurrentAnimatorStateInfo(0))
                .Where(i => i.IsName(trigger) && 1f <= i.normalizedTime)
                .First()
                .AsUnitObservable()
                .Do(_ =>
                {
                    if (this.canvasGroup != null)
                    {
                        this.canvasGroup.interactable = true;
                    }
                    this.gameObject.SetActive(isOpen);
                    this.IsPlaying = false;

                    if (isOpen)
                    {
                        this.onOpen.OnNext(UniRx.Unit.Default);
                        // The completed subject is replaced, so a reused popup notifies again on
                        // its next open.
                        this.onOpen.OnCompleted();
                        this.onOpen = new UniRx.Subject<UniRx.Unit>();
                    }
                    else
                    {
                        this.onClose.OnNext(UniRx.Unit.Default);
                        this.onClose.OnCompleted();
                        this.onClose = new UniRx.Subject<UniRx.Unit>();
                    }
                })
                .Publish();

            // Connecting here starts the watch at once, so the completion steps run without any
            // subscriber; AddTo disposes it with this component.
            result.Connect()
                .AddTo(this);

            return result;
        }

        public void SetCanvasSortingOrder(int order)
        {
            this.canvas.sortingOrder = order;
        }

        /// <summary>
        /// Returns the value last set by SetCanvasSortingOrder, or the canvas's own order if it was
        /// never called.
        /// </summary>
        public int GetCanvasSortingOrder()
        {
            return this.canvas.sortingOrder;
        }
    }
}

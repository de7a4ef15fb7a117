/*
 * Turns Unity pointer down and up events into UniRx streams and holds a reactive tap state. The
 * streams are created only when first asked for, events are forwarded only while a stream exists,
 * and destroying the object completes both streams and disposes the state.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.TapTrigger
{
    /// <summary>
    /// 押された時と離された時を監視して、タップの状態を持つトリガーです
    /// </summary>
    public class TapTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>タップの状態</summary>
        private TapStateRP tapStateRP = new TapStateRP(TapState.Idle);
        /// <summary>
        /// Callers subscribe to this property to follow the state; in this class only ResetState
        /// sets it, back to Idle.
        /// </summary>
        public TapStateRP TapStateRP => tapStateRP;

        private Subject<PointerEventData> onPointerDown;
        private Subject<PointerEventData> onPointerUp;

        /// <summary>
        /// 押された時のイベント
        /// </summary>
        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            // The Subject is created on first call and reused, so every subscriber shares one
            // stream.
            return onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());
        }

        /// <summary>
        /// 離された時のイベント
        /// </summary>
        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            return onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A press that comes before anyone asked for the stream is dropped, not queued.
            if (onPointerDown != null)
            {
                onPointerDown.OnNext(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null)
            {
                onPointerUp.OnNext(eventData);
            }
        }

        /// <summary>
        /// ステートの初期化
        /// </summary>
        protected virtual void ResetState()
        {
            // Setting Idle while the value is already Idle notifies no one, because
            // ReactiveProperty skips equal values.
            TapStateRP.Value = TapState.Idle;
        }

        /// <summary>
        /// Completes both streams so their subscribers are released with this object.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (onPointerDown != null)
            {
                onPointerDown.OnCompleted();
                // Clearing the field means a call after destroy builds a fresh Subject rather than
                // returning a completed one.
                onPointerDown = null;
            }
            if (onPointerUp != null)
            {
                onPointerUp.OnCompleted();
                onPointerUp = null;
            }
            // Disposing the property completes its subscribers too, so nothing keeps listening
            // after the object is gone.
            tapStateRP.Dispose();
        }
    }
}

/*
 * Button gesture streams built from Update ticks gated by pointer-down and pointer-up events,
 * re-armed with Repeat after each emission.
 */
using System;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        /// <summary>ボタンが押されたらIObservableを発行する</summary>
        public static IObservable<Unit> OnPressAsObservable(this Button button)
        {
            // Emits one Unit on the first Update after each pointer down; Repeat resubscribes so
            // the next press is awaited.
            return button.gameObject.UpdateAsObservable()
                .SkipUntil(button.OnPointerDownAsObservable())
                .Take(1)
                .Repeat();
        }

        /// <summary>長押し前後の移動距離が30未満であれば longpress とする</summary>
        public static IObservable<float> OnLongPressAsObservable(this Button button, float longPressTime = 0.5f)
        {
            // Samples the touch position while exactly one finger is down, waits longPressTime,
            // then emits the distance moved since that sample, in screen pixels, only if it is
            // under 30.
            return button.gameObject
                .UpdateAsObservable()
                .Where(_ => button.enabled && VELBEVEX.InputManager.IsSingleTap)
                .SkipUntil(button.OnPointerDownAsObservable())
                .TakeUntil(button.OnPointerUpAsObservable())
                .Select(_ => VELBEVEX.InputManager.SinglePosition)
                .Delay(TimeSpan.FromSeconds(longPressTime))
                .Take(1)
                .Select(before => (VELBEVEX.InputManager.SinglePosition - before).magnitude)
                .Where(diff => diff < 30)
                .Repeat();
        }
    }
}

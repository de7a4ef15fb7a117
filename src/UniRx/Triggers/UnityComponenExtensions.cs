/*
 * Frame-driven progress streams built on the ObservableUpdateTrigger of a component's GameObject,
 * which is added once and reused. Each emits per Update, accumulating scaled or unscaled frame
 * time, and completes on the frame the elapsed time reaches the duration without emitting that
 * frame.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx.Triggers
{
    public static class UnityComponenExtensions
    {
        /// <summary>指定した時間に対する経過率を毎フレーム発行し続ける</summary>
        public static IObservable<float> CountupAsObservable(this Component component, float duration, bool isRealtime = false)
        {
            if (component.gameObject == null)
                return Observable.Empty<float>();

            // Captured once per call, so subscribing the returned sequence twice makes both
            // subscriptions add to the same counter each frame.
            var time = 0f;
            return GetOrAddUpdateTrigger(component)
                .UpdateAsObservable()
                .Do(_ => time += (isRealtime) ? Time.unscaledDeltaTime : Time.deltaTime)
                .Select(_ => time / duration)
                .TakeWhile(rate => rate < 1f);
        }

        /// <summary>指定の値から指定の値までのIObservableを発行する</summary>
        public static IObservable<float> NumberCountAsObservable(this Component component, float start, float end, float duration, bool isRealtime = false)
        {
            if (component.gameObject == null)
                return Observable.Empty<float>();

            var time = 0f;
            return GetOrAddUpdateTrigger(component)
                .UpdateAsObservable()
                .Do(_ => time += (isRealtime) ? Time.unscaledDeltaTime : Time.deltaTime)
                .TakeWhile(rate => time / duration < 1)
                .Select(rate => Mathf.Lerp(start, end, time / duration));
        }

        static ObservableUpdateTrigger GetOrAddUpdateTrigger(Component component)
        {
            var trigger = component.gameObject.GetComponent<ObservableUpdateTrigger>();
            if (trigger == null)
            {
                trigger = component.gameObject.AddComponent<ObservableUpdateTrigger>();
            }
            return trigger;
        }
    }
}

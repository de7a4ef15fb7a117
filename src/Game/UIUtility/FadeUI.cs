/*
 * Fades UI alpha from one value to another over time with a coroutine. FadeIn and FadeOut pick a
 * serialized FadeSetting, a new fade stops the one running, and each frame computes a 0–1 progress
 * from elapsed time minus delay over duration and applies the lerped alpha through SetAlpha.
 * Subclasses change only how alpha is applied.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UIUtility
{
    /// <summary>
    /// UIのフェード。経過時間はTakeTimeで差し替えられる(既定はフェード開始からのTime.time)。
    /// </summary>
    public class FadeUI : MonoBehaviour
    {
        [SerializeField]
        private FadeSetting fadeInSetting = new FadeSetting(FadeType.FadeIn, 0.3f, 0f, 1f, 0f);
        [SerializeField]
        private FadeSetting fadeOutSetting = new FadeSetting(FadeType.FadeOut, 0.3f, 1f, 0f, 0f);

        /// <summary>フェード開始からの経過時間</summary>
        public Func<float> TakeTime { get; set; }

        /// <summary>フェード中か</summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Holds the running fade so a new request can stop it; null when no fade runs.
        /// </summary>
        private Coroutine fadeCoroutine;

        public void FadeIn(Action onEnded = null)
        {
            Fade(fadeInSetting, onEnded);
        }

        public void FadeOut(Action onEnded = null)
        {
            Fade(fadeOutSetting, onEnded);
        }

        private void Fade(FadeSetting setting, Action onEnded)
        {
            // A stopped fade never reaches its end, so its onEnded callback is never called.
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
            }
            fadeCoroutine = StartCoroutine(FadeCoroutine(setting, onEnded));
        }

        private IEnumerator FadeCoroutine(FadeSetting setting, Action onEnded)
        {
            // Captured once per fade, so the default clock counts from this fade's start, not from
            // the object's start.
            var startTime = Time.time;
            // A TakeTime set by the caller replaces the default clock and must itself count from
            // the fade's start.
            var takeTime = TakeTime ?? (() => Time.time - startTime);
            // The start alpha is applied at once, so the first frame does not show the previous
            // alpha.
            SetAlpha(setting.FromAlpha);
            while (true)
            {
                // With DelaySec 0.1 and DurationTime 0.3, elapsed 0.25 gives time 0.15 and rate
                // 0.5; during the delay time is negative and Clamp01 keeps rate at 0.
                var time = takeTime() - setting.DelaySec;
                // A duration of zero or less skips the division and jumps straight to ToAlpha in
                // the first pass.
                var rate = setting.DurationTime <= 0f ? 1f : Mathf.Clamp01(time / setting.DurationTime);
                SetAlpha(Mathf.Lerp(setting.FromAlpha, setting.ToAlpha, rate));
                if (rate >= 1f)
                {
                    break;
                }
                yield return null;
            }
            // Cleared before the callback, so onEnded can start another fade without it being
            // stopped by the check in Fade.
            fadeCoroutine = null;
            if (onEnded != null)
            {
                onEnded();
            }
        }

        /// <summary>アルファを反映する</summary>
        protected virtual void SetAlpha(float alpha)
        {
            // The search includes inactive children and runs again on every frame of a fade.
            foreach (var graphic in GetComponentsInChildren<Graphic>(true))
            {
                var color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }
    }
}

/*
 * Persistent full-screen fade used when scenes change. Enter blocks input, then raises the overlay
 * to opaque; Exit lowers it to clear, then lets input through. Both are coroutines the caller
 * yields on, and IsFading reports whether one is in progress.
 */
using System.Collections;
using UnityEngine;

namespace SceneManage.Scene
{
    /// <summary>
    /// シーン遷移時のフェード
    /// </summary>
    public class SceneTransitionFade : Game.Require.DontDestroy<SceneTransitionFade>, ISceneTransition
    {
        [SerializeField]
        private CanvasGroup fadeCanvasGroup = null;
        [SerializeField]
        private float duration = 0.3f;

        /// <summary>フェード中か</summary>
        public bool IsFading { get; private set; }

        /// <summary>フェードにかかる時間</summary>
        public float Duration { get { return duration; } }

        /// <summary>
        /// base.Awake() runs first so a duplicate is marked for destruction, then the overlay
        /// starts clear and lets clicks through.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            fadeCanvasGroup.alpha = 0f;
            fadeCanvasGroup.blocksRaycasts = false;
        }

        /// <summary>画面を覆う</summary>
        public IEnumerator Enter()
        {
            // Blocking first keeps taps from reaching the scene while it is being covered.
            fadeCanvasGroup.blocksRaycasts = true;
            yield return Fade(1f);
        }

        /// <summary>画面を戻す</summary>
        public IEnumerator Exit()
        {
            yield return Fade(0f);
            // Input is let through only after the overlay is fully clear.
            fadeCanvasGroup.blocksRaycasts = false;
        }

        private IEnumerator Fade(float to)
        {
            IsFading = true;
            // Starting from the current alpha lets a fade begin mid-way, though it still takes the
            // full duration.
            var from = fadeCanvasGroup.alpha;
            // Unscaled time keeps the fade moving when Time.timeScale is 0; a duration of zero or
            // less skips the loop.
            for (var time = 0f; time < duration; time += Time.unscaledDeltaTime)
            {
                fadeCanvasGroup.alpha = Mathf.Lerp(from, to, time / duration);
                yield return null;
            }
            // The last loop step stops short of the target, so the exact end value is set here.
            fadeCanvasGroup.alpha = to;
            IsFading = false;
        }
    }
}

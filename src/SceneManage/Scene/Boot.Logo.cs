/*
 * Boot scene's logo sequence. ShowLogo hides the three logos, hooks the skip button and starts a
 * coroutine that fades each in, holds it and fades it out, then changes scene to Title. Once the
 * skip flag is set, every remaining loop ends at once with alpha 0.
 */
using System.Collections;
using UnityEngine;

namespace SceneManage.Scene
{
    public partial class Boot
    {
        /// <summary>
        /// Never reset, so after one press the rest of the sequence runs through without waiting.
        /// </summary>
        private bool isSkip = false;

        /// <summary>
        /// ロゴを順にフェードイン・アウトしてタイトルへ。スキップボタンで打ち切る。
        /// </summary>
        private void ShowLogo()
        {
            // The listener is added on each ShowLogo call; a second call adds a second one.
            skipButton.onClick.AddListener(() => isSkip = true);
            warningWordImg.alpha = 0f;
            garvetraLogo.alpha = 0f;
            SetLogoAlpha(0f);
            StartCoroutine(PlayLogo());
        }

        private IEnumerator PlayLogo()
        {
            // Fades run one after another because each yield waits for the nested coroutine to
            // finish.
            yield return FadeInOut(alpha => warningWordImg.alpha = alpha);
            yield return FadeInOut(alpha => garvetraLogo.alpha = alpha);
            yield return FadeInOut(SetLogoAlpha);
            ChangeScene(Scenes.Title);
        }

        private IEnumerator FadeInOut(System.Action<float> setAlpha)
        {
            yield return Fade(setAlpha, 0f, 1f);
            // Holds the logo at full alpha for waitTime seconds, counted with scaled frame time.
            for (var time = 0f; time < waitTime && !isSkip; time += Time.deltaTime)
            {
                yield return null;
            }
            yield return Fade(setAlpha, 1f, 0f);
        }

        private IEnumerator Fade(System.Action<float> setAlpha, float from, float to)
        {
            // With duration 0.5 and frames of 0.1 s, the alpha steps through 0, 0.2, 0.4, 0.6, 0.8
            // before the final set.
            for (var time = 0f; time < duration && !isSkip; time += Time.deltaTime)
            {
                setAlpha(Mathf.Lerp(from, to, time / duration));
                yield return null;
            }
            // The loop can end short of its target, so the exact end alpha is set here; after a
            // skip it is 0, even for a fade-in.
            setAlpha(isSkip ? 0f : to);
        }

        private void SetLogoAlpha(float alpha)
        {
            var color = belvotiaLogo.color;
            color.a = alpha;
            belvotiaLogo.color = color;
        }
    }
}

// Stand-in for DOTween's UI module (DOTween is not available here): the RectTransform and CanvasGroup shortcut tweens the game calls.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make<float, float, FloatOptions>(
                () => target.alpha, x => target.alpha = x, endValue, duration, new FloatPlugin(false), target);
        }

        /// <summary>Tweens the alpha of an Image's or Text's color.</summary>
        public static TweenerCore<float, float, FloatOptions> DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
        {
            // In this stub the Graphic fade is a float tween on the alpha, whereas DOTween's UI
            // module returns a Color tween built with ToAlpha.
            return DOTween.Make<float, float, FloatOptions>(
                () => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration, new FloatPlugin(false), target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Make<Vector2, Vector2, VectorOptions>(
                () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration,
                new Vector2Plugin(AxisConstraint.None, snapping), target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        /// <summary>Tweens only the X of the anchored position.</summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Make<Vector2, Vector2, VectorOptions>(
                () => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(endValue, 0f), duration,
                new Vector2Plugin(AxisConstraint.X, snapping), target);
            t.plugOptions.axisConstraint = AxisConstraint.X;
            t.plugOptions.snapping = snapping;
            return t;
        }

        /// <summary>Shakes the anchored position around where it is and brings it back.</summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var t = DOTween.Make<Vector3, Vector3, Vector3ArrayOptions>(
                () => { Vector2 p = target.anchoredPosition; return new Vector3(p.x, p.y, 0f); },
                x => target.anchoredPosition = new Vector2(x.x, x.y), new Vector3(0f, 0f, 0f), duration,
                new ShakePlugin(new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut, true), target);
            t.plugOptions.snapping = snapping;
            t.easeType = Ease.Linear;
            return t;
        }
    }
}

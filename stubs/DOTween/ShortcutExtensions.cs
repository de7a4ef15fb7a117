// Stand-in for DOTween's ShortcutExtensions (DOTween is not available here): the Transform and Camera shortcut tweens the game calls.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return DOTween.Make<float, float, FloatOptions>(
                () => target.fieldOfView, x => target.fieldOfView = x, endValue, duration, new FloatPlugin(false), target);
        }

        /// <summary>Tweens only the Y of the local position.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Make<Vector3, Vector3, VectorOptions>(
                () => target.localPosition, x => target.localPosition = x, new Vector3(0f, endValue, 0f), duration,
                new Vector3Plugin(AxisConstraint.Y, snapping), target);
            t.plugOptions.axisConstraint = AxisConstraint.Y;
            t.plugOptions.snapping = snapping;
            return t;
        }

        /// <summary>Turns the transform to face <paramref name="towards"/> (a world point), the direction taken when the tween starts.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var t = DOTween.Make<Quaternion, Vector3, QuaternionOptions>(
                () => target.rotation, x => target.rotation = x, towards, duration,
                new LookAtPlugin(target, towards, axisConstraint, up ?? new Vector3(0f, 1f, 0f)), target);
            t.plugOptions.axisConstraint = axisConstraint;
            return t;
        }

        /// <summary>Rotates the transform (world rotation) to the given Euler angles.</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = DOTween.Make<Quaternion, Vector3, QuaternionOptions>(
                () => target.rotation, x => target.rotation = x, endValue, duration, new QuaternionPlugin(mode), target);
            t.plugOptions.rotateMode = mode;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make<Vector3, Vector3, VectorOptions>(
                () => target.localScale, x => target.localScale = x, endValue, duration,
                new Vector3Plugin(AxisConstraint.None, false), target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Shakes the local position around where it is and brings it back.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var t = DOTween.Make<Vector3, Vector3, Vector3ArrayOptions>(
                () => target.localPosition, x => target.localPosition = x, new Vector3(0f, 0f, 0f), duration,
                new ShakePlugin(new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut, false), target);
            t.plugOptions.snapping = snapping;
            t.easeType = Ease.Linear;
            return t;
        }
    }
}

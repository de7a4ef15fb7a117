// Stand-in for DOTween's tween plugins (DOTween is not available here): how one kind of value is read, offset and interpolated.
using DG.Tweening.Core;

namespace DG.Tweening.Plugins
{
    internal abstract class TweenPlugin<T1, T2>
    {
        /// <summary>The start value, from the value the getter reads when the tween starts.</summary>
        public abstract T2 FromValue(T1 value);

        /// <summary>The end of a relative tween: the start plus the given change.</summary>
        public abstract T2 Add(T2 start, T2 change);

        /// <summary>Gives a last say on the end value once the start is known.</summary>
        public virtual T2 ResolveEnd(T2 start, T2 end, float duration) { return end; }

        /// <summary>The value at <paramref name="position"/> between start (0) and end (1), unclamped.</summary>
        public abstract T1 Evaluate(T2 from, T2 to, float position, DOGetter<T1> getter);
    }
}

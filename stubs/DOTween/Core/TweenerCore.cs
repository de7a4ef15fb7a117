// Stand-in for DOTween's TweenerCore (DOTween is not available here): a tweener that reads a value through a getter and writes it through a setter.
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Startup reads the start value through the getter and resolves the end, adding the start
    /// first when relative; ApplyValue writes the plugin's interpolated value through the setter.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue;
        public T2 endValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal readonly TweenPlugin<T1, T2> plugin;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2> plugin)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0f ? 0f : duration;
            this.plugin = plugin;
        }

        internal override void Startup()
        {
            startValue = plugin.FromValue(getter());
            if (isRelative) endValue = plugin.Add(startValue, endValue);
            endValue = plugin.ResolveEnd(startValue, endValue, duration);
        }

        internal override void ApplyValue(float position)
        {
            setter(plugin.Evaluate(startValue, endValue, position, getter));
        }
    }
}

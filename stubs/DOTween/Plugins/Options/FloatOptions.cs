// Stand-in for DOTween's FloatOptions (DOTween is not available here): the options type that names a tween's kind in TweenerCore<T1, T2, FloatOptions>.
namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions : IPlugOptions
    {
        public bool snapping;
        public void Reset() { this = default(FloatOptions); }
    }
}

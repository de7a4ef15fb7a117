// Stand-in for DOTween's ColorOptions (DOTween is not available here): the options type that names a tween's kind in TweenerCore<T1, T2, ColorOptions>.
namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions : IPlugOptions
    {
        public bool alphaOnly;
        public void Reset() { this = default(ColorOptions); }
    }
}

// Stand-in for DOTween's NoOptions (DOTween is not available here): the options type that names a tween's kind in TweenerCore<T1, T2, NoOptions>.
namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions : IPlugOptions
    {

        public void Reset() { this = default(NoOptions); }
    }
}

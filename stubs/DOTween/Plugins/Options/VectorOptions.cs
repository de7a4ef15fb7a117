// Stand-in for DOTween's VectorOptions (DOTween is not available here): the options type that names a tween's kind in TweenerCore<T1, T2, VectorOptions>.
namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions : IPlugOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
        public void Reset() { this = default(VectorOptions); }
    }
}

// Stand-in for DOTween's Vector3ArrayOptions (DOTween is not available here): the options type that names a tween's kind in TweenerCore<T1, T2, Vector3ArrayOptions>.
namespace DG.Tweening.Plugins.Options
{
    public struct Vector3ArrayOptions : IPlugOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
        public void Reset() { this = default(Vector3ArrayOptions); }
    }
}

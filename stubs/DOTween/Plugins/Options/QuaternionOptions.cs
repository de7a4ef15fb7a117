// Stand-in for DOTween's QuaternionOptions (DOTween is not available here): the options type that names a tween's kind in TweenerCore<T1, T2, QuaternionOptions>.
namespace DG.Tweening.Plugins.Options
{
    public struct QuaternionOptions : IPlugOptions
    {
        public RotateMode rotateMode;
        public AxisConstraint axisConstraint;
        public void Reset() { this = default(QuaternionOptions); }
    }
}

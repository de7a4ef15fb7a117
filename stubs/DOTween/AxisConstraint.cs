// Stand-in for DOTween's AxisConstraint enum (DOTween is not available here): the single axis a vector tween may be limited to.
namespace DG.Tweening
{
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8,
        W = 16
    }
}

// Stand-in for DOTween's RotateMode enum (DOTween is not available here): how a rotation tween reaches its end angles.
namespace DG.Tweening
{
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }
}

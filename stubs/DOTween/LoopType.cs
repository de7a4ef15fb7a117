// Stand-in for DOTween's LoopType enum (DOTween is not available here): how a looping tween starts its next cycle.
namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }
}

// Stand-in for DOTween's LogBehaviour enum (DOTween is not available here): how much DOTween logs.
namespace DG.Tweening
{
    public enum LogBehaviour
    {
        Default,
        Verbose,
        ErrorsOnly
    }
}

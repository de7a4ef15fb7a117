// Stand-in for DOTween's UpdateType enum (DOTween is not available here): which engine callback advances a tween.
namespace DG.Tweening
{
    public enum UpdateType
    {
        Normal,
        Late,
        Fixed,
        Manual
    }
}

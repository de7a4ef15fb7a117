// Stand-in for what a DOTween Sequence holds (DOTween is not available here): a nested tween or a callback at a time in the sequence.
namespace DG.Tweening.Core
{
    internal sealed class SequenceItem
    {
        public float start;
        public readonly Tween tween;
        public readonly TweenCallback callback;
        public bool fired;

        public SequenceItem(float start, Tween tween)
        {
            this.start = start;
            this.tween = tween;
        }

        public SequenceItem(float start, TweenCallback callback)
        {
            this.start = start;
            this.callback = callback;
        }
    }
}

// Stand-in for DOTween's WaitForCompletion yield instruction (DOTween is not available here): a coroutine waits on it until the tween completes or is killed.
using UnityEngine;

namespace DG.Tweening.Core
{
    internal sealed class WaitForCompletionInstruction : CustomYieldInstruction
    {
        private readonly Tween tween;

        public WaitForCompletionInstruction(Tween tween) { this.tween = tween; }

        public override bool keepWaiting
        {
            get { return tween != null && tween.active && !tween.isComplete; }
        }
    }
}

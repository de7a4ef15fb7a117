// Stand-in for DOTween's WaitForKill yield instruction (DOTween is not available here): a coroutine waits on it until the tween is killed.
using UnityEngine;

namespace DG.Tweening.Core
{
    internal sealed class WaitForKillInstruction : CustomYieldInstruction
    {
        private readonly Tween tween;

        public WaitForKillInstruction(Tween tween) { this.tween = tween; }

        public override bool keepWaiting
        {
            get { return tween != null && tween.active; }
        }
    }
}

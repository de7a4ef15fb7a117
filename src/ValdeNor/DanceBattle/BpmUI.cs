/*
 * Drives a set of beat animators in step with the battle's music clock, restarting their "In"
 * state once per beat. Init waits until the battle has started with music loaded, then follows
 * ElapsedTimeRP. Each frame it turns elapsed time into a 0–1 position within the current beat and
 * plays every active animator at that position.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace ValdeNor.DanceBattle
{
    public class BpmUI : MonoBehaviour
    {
        [SerializeField] private Animator[] animators;

        private int bpm;
        private float beatTime;
        private float beatRate = default;
        private float elapsedTime = default;
        private float prevAnimationTime = default;

        private float animationTime = default;
        public float AnimationTime => animationTime;

        public void Show()
        {
            if (!DanceBattleMain.ShowUI) return;
            foreach (var animator in animators)
            {
                animator.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            foreach (var animator in animators)
            {
                animator.gameObject.SetActive(false);
            }
        }

        public void Init(int bpm)
        {
            if (!DanceBattleMain.ShowUI) return;

            this.bpm = bpm;
            // Example: bpm 120 gives beatRate 0.5 seconds per beat and beatTime 2 beats per
            // second.
            this.beatRate = 60.0f / this.bpm;
            this.beatTime = 1.0f / this.beatRate;
            this.elapsedTime = default;
            this.prevAnimationTime = default;

            // Take(1) runs the setup once, on the first frame the battle has started and MusicInfo
            // is set.
            this.UpdateAsObservable()
                .Where(_ => DanceBattleUtility.DanceBattle.IsStartRP.Value && DanceBattleUtility.DanceBattle.MusicInfo != null)
                .Take(1)
                .Subscribe(_ =>
                {
                    elapsedTime = prevAnimationTime = default;

                    DanceBattleUtility.DanceBattle.ElapsedTimeRP
                                .Where(val => val > 0.0f)
                                .Subscribe(val => elapsedTime = val)
                                .AddTo(gameObject);

                    this.UpdateAsObservable()
                            .Subscribe(__ =>
                            {
                                UpdateTime();
                                PlayAnimation();
                            })
                            .AddTo(gameObject);
                })
                .AddTo(gameObject);
        }

        public void Reset()
        {
            prevAnimationTime = 0.0f;
            animationTime = 0.0f;
        }

        private void UpdateTime()
        {
            // prevAnimationTime marks the start of the current beat. With bpm 120, elapsedTime 0.6
            // and prevAnimationTime 0 give 1.2, which wraps to 0.2 and moves the beat start to
            // 0.5. Only one beat is stepped per frame, so a larger jump catches up over several
            // frames.
            animationTime = (elapsedTime - prevAnimationTime) * beatTime;
            if (animationTime > 1.0f)
            {
                animationTime--;
                prevAnimationTime += beatRate;
            }
        }

        private void PlayAnimation()
        {
            if (animators == null || animators.Length == 0) return;

            for (var i = 0; i < animators.Length; i++)
            {
                if (animators[i].gameObject.activeInHierarchy)
                {
                    animators[i].Play("In", 0, animationTime);
                }
            }
        }
    }
}

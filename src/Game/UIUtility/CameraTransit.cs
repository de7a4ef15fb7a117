/*
 * Scrubs a wipe animation over durationTime and calls a callback at its midpoint, so a view change
 * can happen while the wipe covers the screen. The public Transit only stores the request and sets
 * isMove. A per-frame watch set up in Start sees isMove turn true and runs the private Transit.
 * When that finishes, it clears the stored state and isMove so the next request can start.
 */
using UnityEngine;
using UniRx;
using System;
using UniRx.Triggers;

namespace Game.UIUtility
{
    public class CameraTransit : MonoBehaviour
    {
        [SerializeField] private Animator playerWipe;
        [SerializeField] private Animator rivalWipe;
        [SerializeField] private float durationTime = 0.5f;

        private System.Action callBack;
        private System.Func<float> takeTime;

        public enum TransitDir
        {
            Left,
            Right,
        }

        private TransitDir dir;
        private bool isMove;

        private const string playerClip = "DanceBattle_WipeAnim_Player";
        private const string rivalClip = "DanceBattle_WipeAnim_Enemy";
        private int playerClipHash = -1;
        private int rivalClipHash = -1;

        private void Awake()
        {
            playerClipHash = Animator.StringToHash(playerClip);
            rivalClipHash = Animator.StringToHash(rivalClip);
        }

        private void Start()
        {
            this.ObserveEveryValueChanged(_ => isMove)
                .Where(_ => isMove)
                .Subscribe(_ => Transit())
                .AddTo(gameObject);
        }

        public void Transit(TransitDir dir, System.Action callBack, System.Func<float> takeTime = null)
        {
            // Requests made while a wipe is running are dropped, not queued.
            if (isMove) return;

            this.callBack = callBack;
            this.takeTime = takeTime;
            this.dir = dir;
            isMove = true;
        }

        private void Transit()
        {
            float elapsedTime = default;
            float timeRate = 1 / durationTime;
            // The default clock adds unscaled frame time, so the wipe still runs when
            // Time.timeScale is 0; a supplied clock must return seconds since the wipe began.
            takeTime = takeTime ??
                                (() =>
                                {
                                    return elapsedTime + Time.unscaledDeltaTime;
                                });

            var targetAnimator = (dir == TransitDir.Left) ? playerWipe : rivalWipe;
            var targetClipHash = (dir == TransitDir.Left) ? playerClipHash : rivalClipHash;

            bool isChanged = false;
            float normalizeTime = default;

            targetAnimator.gameObject.SetActive(true);

            // TakeWhile checks elapsedTime before this frame updates it, so the frame that crosses
            // durationTime is still played.
            this.UpdateAsObservable()
                .TakeWhile(_ => durationTime > elapsedTime)
                .Subscribe(_ =>
                {
                    elapsedTime = takeTime();
                    normalizeTime = elapsedTime * timeRate;
                    targetAnimator.Play(targetClipHash, 0, normalizeTime);

                    // Example: durationTime 0.5 gives timeRate 2, so the callback fires once, on
                    // the first frame elapsedTime reaches 0.25.
                    if (!isChanged && normalizeTime >= 0.5f)
                    {
                        isChanged = true;
                        callBack();
                    }
                },
                ()=>
                {
                    targetAnimator.gameObject.SetActive(false);
                    callBack = null;
                    takeTime = null;      
                    isMove = false;
                })
                .AddTo(gameObject);
        }
    }
}

/*
 * Implements a lane tap target that turns pointer presses and releases into a Begin/End state,
 * each stamped with a time. Init uses the battle clock and InitTimingAdjustment uses the
 * timing-adjustment clock for the same events. Evaluators read the state flags and the two times.
 * They move the trigger along with SetHold, SetDisableEvaluate and ResetTrigger. During battle the
 * icon sprite switches to the rival version while the rival killer-trick notice applies, and
 * FadeTapIcon animates its alpha.
 */
using Game.TapTrigger;
using ValdeNor.DanceBattle.Note;
using ValdeNor.Menu;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// ダンスバトル専用のノーツを表示したり、タップを監視するコントロールです
    /// </summary>
    public class DanceBattleTapTrigger : TapTrigger
    {
        [SerializeField]
        protected SpriteRenderer tapRenderer = default;
        [SerializeField]
        private Sprite normalTapIcon = default;
        [SerializeField]
        private Sprite rivalTapIcon = default;

        private NoteLaneType noteLaneType;
        private TapObjectState tapObjectState;

        public NoteLaneType NoteLaneType => noteLaneType;
        /// <summary>
        /// These four flags read the TapStateRP reactive property, which is declared in the base
        /// class.
        /// </summary>
        public bool IsIdle => TapStateRP.Value == TapState.Idle;
        public bool IsBegin => TapStateRP.Value == TapState.Begin;
        public bool IsHold => TapStateRP.Value == TapState.Hold;
        public bool IsEnd => TapStateRP.Value == TapState.End;
        /// <summary>
        /// Kept apart from the tap state: each press enables judging, and only a caller can disable
        /// it, through SetDisableEvaluate or a reset.
        /// </summary>
        public bool IsEnableEvaluate => tapObjectState == TapObjectState.EnableEvaluate;

        public int RelativeID { get; set; } = 0;
        /// <summary>
        /// Both times are -1 after a reset until a press or release stamps them, so -1 means that
        /// event has not happened yet.
        /// </summary>
        public float TapBeginTime { get; private set; }
        public float TapEndTime { get; private set; }

        /// <summary>
        /// キラー演出アイコンを表示するか
        /// </summary>
        private bool IsNotificateRivalKillerTrick => DanceBattleMain.CurrentState == DanceBattleState.RivalKillerTrick ||
            (DanceBattleMain.CurrentState == DanceBattleState.BookingKillerTrick &&
            !DanceBattleUtility.DanceBattle.IsEndSameTiming && !DanceBattleUtility.DanceBattle.IsShowPlayerKillerTrick && DanceBattleUtility.DanceBattle.IsShowRivalKillerTrick);

        /// <summary>
        /// ノーツ初期化
        /// </summary>
        public void Init()
        {
            // UI表示しない時はGameObject自体を非アクティブにしてパフォーマンス向上を狙う
            if (!DanceBattleMain.ShowUI)
            {
                tapRenderer.gameObject.SetActive(false);
            }

            // Resets first so the trigger starts Idle with both times at -1 before any pointer
            // subscription exists.
            ResetState();
            TapEvent();

            if (DanceBattleUtility.DanceBattle != null)
            {
                // ObserveEveryValueChanged polls the property each frame and emits when it
                // changes, so the sprite follows the battle state; the subscription is tied to
                // this GameObject.
                this.ObserveEveryValueChanged(_ => IsNotificateRivalKillerTrick)
                .Subscribe(_f =>
                {
                    if (_f)
                    {
                        tapRenderer.sprite = rivalTapIcon;
                    }
                    else
                    {
                        tapRenderer.sprite = normalTapIcon;
                    }
                }).AddTo(gameObject);
            }
        }

        /// <summary>
        /// タイミング調整時の初期化
        /// </summary>
        public void InitTimingAdjustment()
        {
            ResetState();
            TapTimingEvent();
        }

        /// <summary>
        /// ノーツにマウスイベントを登録
        /// </summary>
        private void TapEvent()
        {
            // A press counts only from Idle, so a second press while in Begin, Hold or End is
            // ignored until a reset; a release always sets End, even without a press before it.
            OnPointerDownAsObservable()
                .Where(_ => IsIdle)
                .Subscribe(pointerEvent =>
                {
                    OnBegin();
                });
            OnPointerUpAsObservable()
                .Subscribe(pointerEvent =>
                {
                    OnEnd();
                });
        }

        /// <summary>
        /// ノーツにマウスイベントを登録
        /// </summary>
        private void TapTimingEvent()
        {
            // Same press and release rules as TapEvent, but times are stamped from the
            // timing-adjustment clock instead of the battle's clock.
            OnPointerDownAsObservable()
                .Where(_ => IsIdle)
                .Subscribe(pointerEvent =>
                {
                    OnBeginTiming();
                });
            OnPointerUpAsObservable()
                .Subscribe(pointerEvent =>
                {
                    OnEndTiming();
                });
        }

        /// <summary>
        /// タップ開始時動作
        /// </summary>
        private void OnBegin()
        {
            TapStateRP.Value = TapState.Begin;
            // Stamps the press on the battle's elapsed time and opens this tap for judging.
            TapBeginTime = DanceBattleUtility.DanceBattle.ElapsedTime;
            tapObjectState = TapObjectState.EnableEvaluate;
        }

        /// <summary>
        /// タイミング調整時のタップ開始動作
        /// </summary>
        private void OnBeginTiming()
        {
            TapStateRP.Value = TapState.Begin;
            TapBeginTime = TimingAdjustment.ElapsedTimeRP.Value;
            tapObjectState = TapObjectState.EnableEvaluate;
        }

        /// <summary>
        /// タップ終了時動作
        /// </summary>
        private void OnEnd()
        {
            // Releasing does not change tapObjectState, so the tap stays judgeable after release
            // until a caller disables it or resets.
            TapStateRP.Value = TapState.End;
            TapEndTime = DanceBattleUtility.DanceBattle.ElapsedTime;
        }

        /// <summary>
        /// タイミング調整時のタップ終了動作
        /// </summary>
        private void OnEndTiming()
        {
            TapStateRP.Value = TapState.End;
            TapEndTime = TimingAdjustment.ElapsedTimeRP.Value;
        }

        /// <summary>
        /// トリガーをリセット
        /// </summary>
        public void ResetTrigger()
        {
            ResetState();
        }

        /// <summary>
        /// ホールド状態に遷移する
        /// </summary>
        public void SetHold()
        {
            // No pointer event sets Hold; it is reached only when a caller invokes this method.
            TapStateRP.Value = TapState.Hold;
        }


        /// <summary>
        /// ノーツトリガーのステート初期化
        /// </summary>
        protected override void ResetState()
        {
            // Puts the trigger back to Idle with both times at -1 and judging neither enabled nor
            // disabled.
            TapBeginTime = -1f;
            TapEndTime = -1f;
            TapStateRP.Value = TapState.Idle;
            tapObjectState = TapObjectState.Idle;
        }

        public void SetDisableEvaluate()
        {
            tapObjectState = TapObjectState.DisableEvaluate;
        }

        /// <summary>
        /// Records the lane this trigger serves and moves it to that lane's end position, relative
        /// to its parent.
        /// </summary>
        public void SetTransform(NoteLaneType laneType, Vector3 pos)
        {
            noteLaneType = laneType;
            transform.localPosition = pos;
        }

        public void FadeTapIcon(float durationTime, float fromAlpha, float toAlpha)
        {
            // Alpha is Lerp(from, to, time / duration); with 0.15 s going from 0 to 1, about 0.075
            // s in the alpha is 0.5. With a duration of 0, TakeWhile stops on the first frame and
            // the completion handler sets the final alpha.
            float time = 0f;
            float timeRate = 1f / durationTime;

            this.UpdateAsObservable()
                .TakeWhile(_ => durationTime > time)
                .Subscribe(_ =>
                {
                    // Unscaled delta time keeps the fade running when Time.timeScale is 0; Lerp
                    // clamps its factor at 1, so overshooting on the last frame has no effect.
                    time += Time.unscaledDeltaTime;
                    float resultAlpha = Mathf.Lerp(fromAlpha, toAlpha, time * timeRate);
                    tapRenderer.color = new Color(1f, 1f, 1f, resultAlpha);
                },
                () =>
                {
                    if (tapRenderer != null)
                    {
                        // Forces the exact end alpha, because the per-frame Lerp may stop just
                        // short of it; RGB is always reset to white.
                        tapRenderer.color = new Color(1f, 1f, 1f, toAlpha);
                    }
                });
        }
    }
}

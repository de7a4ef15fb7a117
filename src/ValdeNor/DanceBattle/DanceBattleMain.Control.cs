using System;
using UniRx;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// ダンスバトルのメインクラス(ステートの制御)
    /// </summary>
    public partial class DanceBattleMain
    {
        /// <summary>
        /// ダンスバトルの制御を開始する
        /// 各ステートの動作を登録して、ポーズボタンを監視する
        /// </summary>
        private void ControlDanceBattle()
        {
            // 開始前からダンスまで
            RegistStateAction(DanceBattleState.Ready, OnReady);
            RegistStateAction(DanceBattleState.OpeningDemo, OnOpening);
            RegistStateAction(DanceBattleState.Dance, OnDance);

            // キラートリック
            RegistStateAction(DanceBattleState.RivalThinkOnTime, OnRivalThinkOnTime);
            RegistStateAction(DanceBattleState.BookingPlayerKillerTrickPrepare, OnBookingKillerTrickPrepare);
            RegistStateAction(DanceBattleState.BookingRivalKillerTrickPrepare, OnBookingKillerTrickPrepare);
            RegistStateAction(DanceBattleState.PlayerKillerTrick, OnPlayerKillerTrick);
            RegistStateAction(DanceBattleState.RivalKillerTrick, OnRivalKillerTrick);
            RegistStateAction(DanceBattleState.BookingKillerTrick, OnBookingKillerTrick);

            // 終了演出
            RegistStateAction(DanceBattleState.EndingDemo, OnEnding);

            // The pause button pauses like a loss of focus: only once the music has started and
            // while not already paused. The dialog then resumes with the countdown or retires.
            pauseButton.OnClickAsObservable()
                .Where(_ => IsStartRP.Value && soundTime > 0 && !IsPause && CurrentState != DanceBattleState.EndingDemo)
                .Subscribe(_ =>
                {
                    IsPause = true;
                    PopupPauseDialog();
                    OnPause();
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// ステートの動作を登録する(登録済みのステートは上書きしない)
        /// </summary>
        /// <param name="state">ステート</param>
        /// <param name="action">ステートに切り替わった時の動作</param>
        private void RegistStateAction(DanceBattleState state, Action action)
        {
            if (stateActionList == null || stateActionList.ContainsKey(state))
            {
                return;
            }

            stateActionList.Add(state, action);
        }
    }
}

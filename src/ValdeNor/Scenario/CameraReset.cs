/*
 * Scenario command that returns the camera to its reset state through the player, animating over
 * duration with the chosen ease. Skipping makes the same call with a duration of 0, so the end
 * state matches a normal run.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// カメラをリセットするコマンド
    /// </summary>
    public class CameraReset : ScenarioCommand
    {
        [SerializeField]
        public float duration;

        [SerializeField]
        public Ease ease = Ease.InOutCubic;

        public override IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return player.CameraReset(0f, ease);
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override IObservable<Unit> Execute(ScenarioPlayer player)
        {
            return player.CameraReset(this.duration, ease);
        }
    }
}

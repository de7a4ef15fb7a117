/*
 * Scenario command that fades the screen with color over duration seconds through the player.
 * Skipping calls the same fade with a time of 0, so it reaches its end state without waiting.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// フェードインのToColorコマンド
    /// </summary>
    [System.Serializable]
    public class FadeIn : ScenarioCommand
    {
        /// <summary>
        /// ウェイトあり/なし
        /// </summary>
        [SerializeField]
        public bool noWait = false;

        /// <summary>
        /// フェードで画面を覆う色
        /// </summary>
        [SerializeField]
        public Color color = Color.white;

        /// <summary>
        ///フェードイン時間(s)
        /// </summary>
        [SerializeField]
        public float duration = 0.5f;

        public override IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return player.FadeIn(0, color);
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override IObservable<Unit> Execute(ScenarioPlayer player)
        {
            return player.FadeIn(duration, color);
        }

        /// <summary>
        /// noWait true gives Parallel and false gives Serial; the default field value makes the
        /// command Serial.
        /// </summary>
        public override RunType RunType { get { return noWait ? RunType.Parallel : RunType.Serial; } }
    }
}

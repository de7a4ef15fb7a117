/*
 * Scenario command that clears the background image through the player and finishes at once.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// 背景を非表示にするコマンド
    /// </summary>
    [System.Serializable]
    public class HideBgImage : ScenarioCommand
    {
        /// <summary>
        /// Serial, the same value FadeIn uses when noWait is false.
        /// </summary>
        public override RunType RunType { get { return RunType.Serial; } }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override System.IObservable<Unit> Execute(ScenarioPlayer player)
        {
            // The clear runs while Execute runs, before the completed stream is returned, so the
            // stream adds no waiting.
            player.CancelBgImage();
            return Observable.ReturnUnit();
        }

    }
}

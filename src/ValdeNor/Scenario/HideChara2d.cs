/*
 * Scenario command that hides the 2D character through the player and completes at once.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// キャラクターを非表示にするコマンド
    /// </summary>
    [System.Serializable]
    public class HideChara2d : ScenarioCommand
    {
        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override System.IObservable<Unit> Execute(ScenarioPlayer player)
        {
            // The call runs as Execute runs; the returned stream emits one Unit and completes
            // without waiting on it.
            player.Hide2dChara();
            return Observable.ReturnUnit();
        }
    }
}

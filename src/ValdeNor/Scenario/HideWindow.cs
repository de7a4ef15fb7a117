/*
 * Scenario command that hides the scenario window through the player and completes at once.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// シナリオウィンドウを非表示
    /// </summary>
    [System.Serializable]
    public class HideWindow : ScenarioCommand
    {
        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override System.IObservable<Unit> Execute(ScenarioPlayer player)
        {
            // The hide runs as Execute runs; the returned stream emits one Unit and completes
            // without waiting on it.
            player.HideWindow();
            return Observable.ReturnUnit();
        }
    }
}

using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// フィルターを解除するコマンド
    /// </summary>
    [System.Serializable]
    public class FilterCancel : ScenarioCommand
    {
        public enum FilterType
        {
            Sepia = 1
        }
        [SerializeField]
        public FilterType filterType = FilterType.Sepia;

        /// <summary>
        /// Skipping removes the filter as in a normal run.
        /// </summary>
        public override IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return player.FilterCancel();
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override IObservable<Unit> Execute(ScenarioPlayer player)
        {
            return player.FilterCancel();
        }
    }
}

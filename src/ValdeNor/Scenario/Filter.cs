/*
 * Scenario command that applies the chosen screen filter through the player; skipping applies no
 * filter.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// シナリオにフィルター
    /// </summary>
    [System.Serializable]
    public class Filter : ScenarioCommand
    {
        /// <summary>
        /// Values start at 1 and count up, so MonitorTv is 3. Saved commands store these numbers,
        /// so inserting or reordering members changes which filter existing data selects.
        /// </summary>
        public enum FilterType
        {
            Sepia = 1,
            MonitorDankiraCh,
            MonitorTv,
            MonitorNoLogo,
        }
        
        /// <summary>
        /// フィルターの種類
        /// </summary>
        [SerializeField]
        public FilterType filterType = FilterType.Sepia;

        public override IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return Observable.ReturnUnit();
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override IObservable<Unit> Execute(ScenarioPlayer player)
        {
            return player.Filter(this.filterType);
        }
    }
}

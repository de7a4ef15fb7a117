/*
 * Scenario command that hides the still image and completes when the player's hide stream does.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// 静止画を非表示にするコマンド
    /// </summary>
    [System.Serializable]
    public class HideStill : ScenarioCommand
    {
        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override System.IObservable<Unit> Execute(ScenarioPlayer player)
        {
            return player.HideStill();
        }
        
        /// <summary>
        /// 同じ列同士であるかどうかを判定するキーを作成します
        /// </summary>
        /// <returns>同じキー同士であれば同じコマンド</returns>
        public override string MakeKey()
        {
            // A fixed key, so every HideStill shares one key whatever its commandId. The
            // per-character keys of other commands combine commandId with charaId instead.
            return "ShowStill";
        }
    }
}

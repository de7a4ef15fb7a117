/*
 * Scenario command that asks the player to load one character; CharaId exposes the serialized
 * charaId to code.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// キャラクターを読み込むコマンド
    /// </summary>
    [System.Serializable]
    public class LoadChara : ScenarioCommand
    {
        /// <summary>
        /// 読み込むキャラクター
        /// </summary>
        [SerializeField]
        public CharaId charaId = CharaId.None;

        public CharaId CharaId
        {
            get { return this.charaId; }
            set { this.charaId = value; }
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override System.IObservable<Unit> Execute(ScenarioPlayer player)
        {
            // The returned stream completes right after this call returns, so the command waits
            // for nothing the player keeps doing after it.
            player.LoadChara(charaId);
            return Observable.ReturnUnit();
        }
    }
}

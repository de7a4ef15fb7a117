using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// キャラクターを非表示にするコマンド
    /// </summary>
    [System.Serializable]
    public class HideChara : ScenarioCommand
    {
        /// <summary>
        /// 非表示にするキャラクター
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
            // The hide is synchronous; the stream completes at once.
            player.HideChara(charaId);
            return Observable.ReturnUnit();
        }

        /// <summary>
        /// 同じ列同士であるかどうかを判定するキーを作成します
        /// </summary>
        /// <returns>同じキー同士であれば同じコマンド</returns>
        public override string MakeKey()
        {
            // Key per command ID and character, e.g. "<commandId>-ソラ". Hiding different
            // characters gives different keys.
            return this.commandId.ToString() + "-" + this.charaId.ToString();
        }
    }
}

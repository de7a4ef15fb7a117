using System;
using UnityEngine;
using UniRx;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// シナリオコマンドの基底クラス。シナリオの1行を表し、ScenarioPlayer が順に実行する。
    /// </summary>
    [Serializable]
    public abstract class ScenarioCommand
    {
        /// <summary>
        /// この行のコマンドコード
        /// </summary>
        [SerializeField]
        public CommandId commandId;

        /// <summary>
        /// 実行後の動作（次の行へ進む／タップまで待機）
        /// </summary>
        [SerializeField]
        public PostCommand postCommand = PostCommand.GoAhead;

        /// <summary>
        /// 実行方法。0 (Serial) のままなら終了を待ってから次の行へ進む
        /// </summary>
        [SerializeField]
        public RunType runType = RunType.Serial;

        /// <summary>
        /// 実行方法。コマンドによっては固定の値を返す
        /// </summary>
        public virtual RunType RunType
        {
            get { return this.runType; }
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public abstract IObservable<Unit> Execute(ScenarioPlayer player);

        /// <summary>
        /// スキップ時の実行。演出を省いて終了後の状態にする。
        /// 上書きしないコマンドは即座に終わるので、通常の実行をそのまま行う
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public virtual IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return this.Execute(player);
        }

        /// <summary>
        /// 同じ列同士であるかどうかを判定するキーを作成します。
        /// スキップ時は同じキーのコマンドのうち最後の1つだけを実行する。
        /// null は他のどのコマンドとも同じ列でないことを表す
        /// </summary>
        /// <returns>同じキー同士であれば同じコマンド</returns>
        public virtual string MakeKey()
        {
            return null;
        }
    }
}

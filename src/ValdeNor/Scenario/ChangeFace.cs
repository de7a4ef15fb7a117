using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// キャラクターの顔（服）を変更するコマンド
    /// </summary>
    public class ChangeFace : ScenarioCommand
    {
        /// <summary>
        /// 表示するキャラクター
        /// </summary>
        [SerializeField]
        public CharaId charaId = CharaId.None;

        /// <summary>
        /// 開始までの遅延時間
        /// </summary>
        [SerializeField]
        public float delay;

        /// <summary>
        /// 顔アニメ番号（仮）
        /// </summary>
        [SerializeField] 
        public int faceId = 1;

        /// <summary>
        ///  フェードインにかける時間
        /// </summary>
        [SerializeField]
        public float duration = 0.3f;

        /// <summary>
        /// Zero duration and zero delay apply the face at once.
        /// </summary>
        public override IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return player.ChangeFace(charaId, faceId, 0, 0);
        }
        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override IObservable<Unit> Execute(ScenarioPlayer player)
        {
            // If cancelled mid-fade, the final face is still set via FastForward.
            return player.ChangeFace(charaId, faceId, duration, delay)
                   .DoOnCancel(() => this.FastForward(player).Subscribe());
        }

        /// <summary>
        /// 同じ列同士であるかどうかを判定するキーを作成します
        /// </summary>
        /// <returns>同じキー同士であれば同じコマンド</returns>
        public override string MakeKey()
        {
            // One key per command ID and character, e.g. "<commandId>-ソラ". Face changes for
            // different characters get different keys.
            return this.commandId.ToString() + "-" + this.charaId.ToString();
        }
    }
}

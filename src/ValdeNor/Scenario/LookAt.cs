/*
 * Scenario command that turns a character's gaze toward a target, or only its eyes when eyeOnly is
 * set, after a start delay and at a lerp follow speed. CharaId and Target expose the serialized
 * fields to code.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// キャラクターの視線を向かせるコマンド
    /// </summary>
    [System.Serializable]
    public class LookAt : ScenarioCommand
    {
        /// <summary>
        /// 視線を向かせるキャラクター
        /// </summary>
        [SerializeField]
        public CharaId charaId = CharaId.None;

        /// <summary>
        /// 視線を向ける対象
        /// </summary>
        [SerializeField]
        public LookAtTarget target = LookAtTarget.Front;

        /// <summary>
        /// 開始までの遅延時間
        /// </summary>
        [SerializeField]
        public float delay;
        
        /// <summary>
        /// 目だけを動かす
        /// </summary>
        [SerializeField]
        public bool eyeOnly;

        /// <summary>
        /// lerpで追いかける速度
        /// </summary>
        [SerializeField]
        public float responsiveness = 5f;

        public CharaId CharaId
        {
            get { return this.charaId; }
            set { this.charaId = value; }
        }

        public LookAtTarget Target
        {
            get { return this.target; }
            set { this.target = value; }
        }

        /// <summary>
        /// Skipping passes 100 as the follow speed instead of responsiveness (default 5) and uses
        /// no delay, so the gaze follows at a far higher speed.
        /// </summary>
        public override IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return player.LookAt(charaId, target, 100, 0, eyeOnly);
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override IObservable<Unit> Execute(ScenarioPlayer player)
        {
            // If the run is disposed before it finishes, DoOnCancel subscribes FastForward, so the
            // gaze still ends on the target.
            return player.LookAt(charaId, target, this.responsiveness, this.delay, eyeOnly)
                   .DoOnCancel(() => this.FastForward(player).Subscribe());
        }
    }
}

/*
 * Scenario command that moves and scales the camera toward up to two targets through the player.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// キャラクターにカメラを寄せるコマンド
    /// </summary>
    public class CameraZoom : ScenarioCommand
    {
        /// <summary>
        /// カメラを寄せて行って表示するキャラクター
        /// </summary>
        [SerializeField]
        public CameraTarget charaId = CameraTarget.None;

        /// <summary>
        /// カメラを寄せて行って表示するキャラクター
        /// </summary>
        [SerializeField]
        public CameraTarget charaId2 = CameraTarget.None;

        /// <summary>
        /// カメラの移動時間
        /// </summary>
        [SerializeField]
        public float duration;
        
        /// <summary>
        /// カメラの拡大率
        /// </summary>
        [SerializeField]
        public float scale = 1f;

        /// <summary>
        /// カメラの移動時の補完の仕方
        /// </summary>
        [SerializeField]
        public Ease ease = Ease.InOutCubic;

        /// <summary>
        /// Makes the same call with zero duration, so the camera lands on the final framing at
        /// once.
        /// </summary>
        public override IObservable<Unit> FastForward(ScenarioPlayer player)
        {
            return player.CameraZoom(charaId, charaId2, this.scale, 0f, this.ease);
        }

        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        /// <param name="player">コマンドを実行する対象となるシナリオプレイヤー</param>
        /// <returns>コマンドの実行が終了する実行ストリーム</returns>
        public override IObservable<Unit> Execute(ScenarioPlayer player)
        {
            // If the run is disposed before it finishes, DoOnCancel subscribes FastForward. An
            // interrupted zoom therefore still ends at its target scale and framing instead of
            // stopping midway.
            return player.CameraZoom(charaId, charaId2, this.scale, this.duration, this.ease)
                   .DoOnCancel(() => this.FastForward(player).Subscribe());
        }
    }
}

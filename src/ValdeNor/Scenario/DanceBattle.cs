/*
 * Scenario command that passes the winning team and each side's finishing-trick character to the
 * player's dance battle, and completes when that stream does.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// ダンスバトルを実行するコマンド
    /// </summary>
    [System.Serializable]
    public class DanceBattle : ScenarioCommand
    {
        /// <summary>
        /// 勝利チーム
        /// </summary>
        [SerializeField]
        public int winTeam;

        /// <summary>
        /// プレイヤー側の決めトリックのキャラ
        /// </summary>
        [SerializeField]
        public CharaId playerKillerTrickChara;

        /// <summary>
        /// ライバル側の決めトリックのキャラ
        /// </summary>
        [SerializeField]
        public CharaId rivalKillerTrickChara;

        /// <summary>
        /// Always Serial, the same value FadeIn and FadeOut use when noWait is false.
        /// </summary>
        public override RunType RunType
        {
            get { return RunType.Serial; }
        }

        /// <summary>
        /// Skipping emits one Unit and completes without calling the player, so no battle is shown
        /// or run.
        /// </summary>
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
            return player.DanceBattle(winTeam, playerKillerTrickChara, rivalKillerTrickChara);
        }
    }
}

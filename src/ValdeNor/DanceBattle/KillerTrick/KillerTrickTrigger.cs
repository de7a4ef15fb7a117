/*
 * Base for components that decide when a killer trick fires: subclasses supply CanKillerTrick, may
 * override Init, and share the timing and state fields declared here. PlayKillerTrickVoice builds
 * the invite and answer voices for one team as deferred calls and hands them to PlayVoiceInOrder.
 * That method plays one voice, polls its status every frame and starts the next voice once the
 * first is removed. isPlayEndVoice stays false for the whole chain and turns true only after the
 * last voice.
 */
using System;
using System.Collections.Generic;
using CRI.Adx2;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// キラトリトリガーの基底クラス(いつキラトリを発動するかを決める)
    /// </summary>
    public abstract class KillerTrickTrigger : MonoBehaviour
    {
        /// <summary>ストーリーでキラトリを発動する時間(秒)</summary>
        [SerializeField]
        protected float forceKillerTrickLimitTime = 30f;

        /// <summary>キラトリを発動する時間(秒)</summary>
        protected float generateTime = 0f;

        /// <summary>キラトリの使用条件</summary>
        protected Func<bool> canKillerTrick = () => false;

        /// <summary>今回の判定でキラトリを使うかどうか</summary>
        protected bool useKillerTrick = false;

        /// <summary>キラトリを発動済み(これ以上発動しない)かどうか</summary>
        protected bool disableKillerTrick = false;

        /// <summary>キラトリ発動ボイスが鳴り終わったかどうか</summary>
        protected bool isPlayEndVoice = false;

        /// <summary>
        /// 初期化
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// キラトリの使用判定条件
        /// </summary>
        protected abstract bool CanKillerTrick();

        /// <summary>
        /// キラトリ発動ボイスを再生する(成立者が誘い、相方が答える。3人技なら2人目も答える)
        /// </summary>
        /// <param name="teamID">キラトリを発動したチーム</param>
        /// <param name="isContinue">続けて再生するかどうか(falseになったらそこで止める)</param>
        protected void PlayKillerTrickVoice(TeamID teamID, Func<bool> isContinue)
        {
            // Reset first so a caller polling isPlayEndVoice waits for this chain, not for an
            // earlier one.
            isPlayEndVoice = false;

            // The team decides which side's killer trick is read; only its IsTrio flag is used
            // here.
            var killerTrick = teamID == TeamID.Player ? DanceBattleUtility.DanceBattle.KillerTrick : DanceBattleUtility.DanceBattle.RivalKillerTrick;

            // The calls are wrapped in Func so each voice starts only when its turn comes, not
            // when the list is built.
            var voices = new List<Func<PlayInfo>>
            {
                () => DanceBattleUtility.PlayKillerTrickInviteVoice(teamID),
                () => DanceBattleUtility.PlayKillerTrickReceiveVoice(teamID, 1),
            };
            if (killerTrick.IsTrio)
            {
                voices.Add(() => DanceBattleUtility.PlayKillerTrickReceiveVoice(teamID, 2));
            }

            PlayVoiceInOrder(voices, 0, isContinue);
        }

        /// <summary>
        /// Each line starts once the previous one has been removed from playback; when the lines
        /// run out isPlayEndVoice is set, and a false isContinue stops the chain without setting it.
        /// </summary>
        private void PlayVoiceInOrder(List<Func<PlayInfo>> voices, int index, Func<bool> isContinue)
        {
            // this == null catches a destroyed component through Unity's overloaded equality, so a
            // chain never touches a destroyed trigger.
            if (this == null || DanceBattleUtility.DanceBattle == null || !isContinue())
            {
                return;
            }

            if (index >= voices.Count)
            {
                isPlayEndVoice = true;
                return;
            }

            var info = voices[index]();

            // If the play call returned null, TakeWhile ends on the first update and the next
            // voice follows at once; AddTo(gameObject) ends the polling when the object is
            // destroyed.
            this.UpdateAsObservable()
                .TakeWhile(_ => info != null && SoundManager.GetStatus(info) != CriAtomExPlayback.Status.Removed)
                .Subscribe(_ => { }, () => PlayVoiceInOrder(voices, index + 1, isContinue))
                .AddTo(gameObject);
        }
    }
}

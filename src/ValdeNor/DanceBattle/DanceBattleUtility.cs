/*
 * Static helpers around one shared DanceBattleMain instance: a caller assigns DanceBattle, the
 * team and character lookups read its stage decks and killer-trick data, and Release clears it.
 * The voice methods turn killer-trick positions into character IDs through those lookups. They
 * build a cue name from a format string with three-digit numbers, optionally add an honorific
 * suffix, and play it through the ADX2 SoundUtility. CreateLanes stands apart: it clones the
 * manager's own GameObject into one child per lane and returns each lane's trigger and effect
 * components.
 */
using ValdeNor.Character;
using ValdeNor.Common;
using ValdeNor.Team;
using System;
using UnityEngine;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// ダンスバトルのユーティリティクラス
    /// </summary>
    public static class DanceBattleUtility
    {
        /// <summary>ダンスバトルメイン</summary>
        private static DanceBattleMain danceBattle = null;
        /// <summary>ダンスバトルメイン</summary>
        public static DanceBattleMain DanceBattle
        {
            get { return DanceBattleUtility.danceBattle; }
            set { DanceBattleUtility.danceBattle = value; }
        }

        /// <summary>
        /// 演出対象にするチームIDを返す(ダンス時)
        /// </summary>
        /// <returns>チームID</returns>
        public static TeamID DanceTargetTeamID()
        {
            // With no battle assigned, before setup or after Release, Player is returned instead
            // of throwing.
            if (DanceBattle == null)
            {
                return TeamID.Player;
            }
            else
            {
                return DanceBattle.TargetTeamID;
            }
        }

        /// <summary>
        /// 演出対象にするチームIDを返す(カットイン時)
        /// </summary>
        /// <returns>チームID</returns>
        public static TeamID CutsceneTargetTeamID()
        {
            if (DanceBattle == null)
            {
                return TeamID.Player;
            }
            else
            {
                // The player's killer trick is checked before the rival's, so if both static flags
                // are true the player's team is chosen; the dance target applies only when neither
                // flag is set.
                if (DanceBattleMain.IsPlayerKillerTrick)
                {
                    return DanceBattle.KillerTrick.TeamID;
                }
                else if (DanceBattleMain.IsRivalKillerTrick)
                {
                    return DanceBattle.RivalKillerTrick.TeamID;
                }
                else
                {
                    return DanceBattle.TargetTeamID;
                }
            }
        }

        /// <summary>
        /// キャラクターID取得
        /// </summary>
        public static CommonEnums.CharacterID GetCharacterIDByActorIndex(TeamID teamID, int actorIndex)
        {
            // Unlike the two methods above there is no null check, so DanceBattle must be
            // assigned; actorIndex is a position in the chosen team's deck.
            return teamID == TeamID.Player ? DanceBattle.StageData.PlayerTeamDeck.GetCharacterID(actorIndex) : DanceBattle.StageData.RivalTeamDeck.GetCharacterID(actorIndex);
        }

        /// <summary>
        /// 必殺技ダンサーの位置番号からキャラクターID取得
        /// </summary>
        public static CommonEnums.CharacterID GetCharacterIDByKillerTrickTargetIndex(TeamID teamID, int actorIndex)
        {
            // actorIndex is a position in the killer trick's Indexes array, not in the deck:
            // Indexes[actorIndex] gives the deck position. The voice methods treat position 0 as
            // the trick's generator and 1 or 2 as partners; Player reads KillerTrick, any other
            // team reads RivalKillerTrick.
            return teamID == TeamID.Player ? DanceBattle.StageData.PlayerTeamDeck.GetCharacterID(DanceBattle.KillerTrick.Indexes[actorIndex]) : DanceBattle.StageData.RivalTeamDeck.GetCharacterID(DanceBattle.RivalKillerTrick.Indexes[actorIndex]);
        }

        /// <summary>
        /// 必殺技発生ボイス再生
        /// </summary>
        public static CRI.Adx2.PlayInfo PlayKillerTrickInviteVoice(TeamID teamID)
        {
            string voiceFileName = string.Empty;
            CommonEnums.CharacterID generatorID = GetCharacterIDByKillerTrickTargetIndex(teamID, 0);
            CommonEnums.CharacterID partnerID = GetCharacterIDByKillerTrickTargetIndex(teamID, 1);

            // For an enum, GetHashCode yields its underlying value, and Random.Range(int,int)
            // excludes the upper bound, so the variant is 1 to 5; for example, character 7 with
            // variant 3 formats as C007_003.
            voiceFileName = string.Format(inviteVoiceFormat, generatorID.GetHashCode(), UnityEngine.Random.Range(1, 6));

            // The generator is the first argument and the partner the second; a true result
            // selects the alternate cue with the _1 suffix.
            bool honor = HonorificRelativeList.Honorific(generatorID, partnerID);
            if (honor)
            {
                voiceFileName += "_1";
            }

            return CRI.Adx2.SoundUtility.PlayVoice(voiceFileName);
        }

        /// <summary>
        /// 必殺技発生(名前呼び)ボイス再生
        /// </summary>
        public static CRI.Adx2.PlayInfo PlayKillerTrickCallNameVoice(TeamID teamID, int target)
        {
            // The first number is the generator and the second the character at position target;
            // for example, generator 4 calling character 12 gives C004_012.
            string voiceFileName = string.Format(callNameVoiceFormat, GetCharacterIDByKillerTrickTargetIndex(teamID, 0).GetHashCode(), GetCharacterIDByKillerTrickTargetIndex(teamID, target).GetHashCode());

            return CRI.Adx2.SoundUtility.PlayVoice(voiceFileName);
        }

        /// <summary>
        /// 必殺技返答ボイス再生
        /// </summary>
        public static CRI.Adx2.PlayInfo PlayKillerTrickReceiveVoice(TeamID teamID, int receiver)
        {
            string voiceFileName = string.Empty;
            CommonEnums.CharacterID characterID = GetCharacterIDByKillerTrickTargetIndex(teamID, receiver);
            CommonEnums.CharacterID killerTrickID = GetCharacterIDByKillerTrickTargetIndex(teamID, 0);

            voiceFileName = string.Format(receiveVoiceFormat, characterID.GetHashCode(), UnityEngine.Random.Range(1, 6));

            // Here the receiver comes first and the generator second, the reverse of the invite
            // voice.
            bool honor = HonorificRelativeList.Honorific(characterID, killerTrickID);
            if (honor == true)
            {
                voiceFileName += "_1";
            }

            return CRI.Adx2.SoundUtility.PlayVoice(voiceFileName);
        }

        /// <summary>
        /// 必殺技割り込みダンス時のボイス再生
        /// </summary>
        public static CRI.Adx2.PlayInfo PlayKillerTrickBookingVoice(TeamID teamID)
        {
            // Only the generator is formatted in; the variant is fixed at 001 in the format
            // string.
            string voiceFileName = string.Format(bookingVoiceFormat, GetCharacterIDByKillerTrickTargetIndex(teamID, 0).GetHashCode());

            return CRI.Adx2.SoundUtility.PlayVoice(voiceFileName);
        }

        /// <summary>
        /// 必殺技発生(名前呼び後)ボイス再生
        /// </summary>
        public static CRI.Adx2.PlayInfo PlayKillerTrickAfterNameVoice(TeamID teamID, int receiver)
        {
            // Receiver first, generator second, the reverse order of the name-call cue.
            string voiceFileName = string.Format(afterNameVoiceFormat, GetCharacterIDByKillerTrickTargetIndex(teamID, receiver).GetHashCode(), GetCharacterIDByKillerTrickTargetIndex(teamID, 0).GetHashCode());
            return CRI.Adx2.SoundUtility.PlayVoice(voiceFileName);
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public static void Release()
        {
            DanceBattleUtility.danceBattle = null;
        }

        // 必殺技発生ボイス
        private const string inviteVoiceFormat = "VO_BATTLE_SASOU_C{0:D3}_{1:D3}";
        // 必殺技発生(名前呼び)ボイス
        private const string callNameVoiceFormat = "VO_BATTLE_NAMECALL_C{0:D3}_{1:D3}";
        // 必殺技返答ボイス
        private const string receiveVoiceFormat = "VO_BATTLE_KOTAERU_C{0:D3}_{1:D3}";
        // 必殺技発生(名前呼び後)ボイス
        private const string afterNameVoiceFormat = "VO_BATTLE_NAMECALL_AFTER_C{0:D3}_{1:D3}";
        // 必殺技割込
        private const string bookingVoiceFormat = "VO_BATTLE_WARIKOMI_C{0:D3}_001";
    

        /// <summary>
        /// The scene held a trigger and an effect a lane, named after the lane: where none were set
        /// they are made as copies of the manager's object without the manager.
        /// </summary>
        public static void CreateLanes(MonoBehaviour manager, int laneCount, out DanceBattleTapTrigger[] tapTriggers, out TapEffect[] tapEffects)
        {
            // The template is a full copy of the manager's GameObject, including its children and
            // other components, so every lane inherits the same setup.
            var laneObject = UnityEngine.Object.Instantiate(manager.gameObject);
            // DestroyImmediate rather than Destroy, because Destroy waits until the end of the
            // frame and the lane clones made below would still carry the manager component.
            UnityEngine.Object.DestroyImmediate(laneObject.GetComponent(manager.GetType()));
            tapTriggers = new DanceBattleTapTrigger[laneCount];
            tapEffects = new TapEffect[laneCount];
            for (int i = 0; i < laneCount; i++)
            {
                var lane = UnityEngine.Object.Instantiate(laneObject, manager.transform);
                // Each lane is named after the NoteLaneType value equal to its index, so lane i
                // corresponds to enum value i.
                lane.name = ((Note.NoteLaneType)i).ToString();
                // GetComponent returns null when the template lacks the component, leaving a null
                // entry at that index.
                tapTriggers[i] = lane.GetComponent<DanceBattleTapTrigger>();
                tapEffects[i] = lane.GetComponent<TapEffect>();
            }
            UnityEngine.Object.Destroy(laneObject);
        }
    }
}

/*
 * Builds voice clip labels from comma-separated strings and plays them for dance, cutscene
 * call-name and killer-trick moments. Each play method splits its string, picks a team, and passes
 * both to GetVoiceLabel, which joins the first field with a character code and a label code.
 * Killer-trick variants resolve characters by killer-trick target index instead of actor index,
 * and may override the label code with a fixed or random number. CheckCanPlay limits playback to
 * one voice per distinct battle elapsed-time value.
 */
using System;
using UnityEngine;
using ValdeNor.Common;
using ValdeNor.Common.Sound;
using ValdeNor.Character;
using CommonEnums;

namespace ValdeNor.DanceBattle {
    [RequireComponent(typeof(Animator))]
    public class DanceBattleAnimationSoundHelper : AnimationSoundHelper {
        /// <summary>
        /// Zero-pads to at least three digits after a C, so 7 becomes C007; larger numbers keep all
        /// their digits.
        /// </summary>
        private const string characterIDFormat = "C{0:D3}";
        private const string labelIDFormat = "{0:D3}";

        /// <summary>
        /// The team comes from the current dance target, while PlayVoiceForCallName below uses the
        /// cutscene target instead.
        /// </summary>
        private void PlayVoiceOnDance(string label) {
            string[] splits = label.CSVSplit();
            TeamID teamID = DanceBattleUtility.DanceTargetTeamID();
            string voiceLabel = GetVoiceLabel(teamID, splits);
            PlayVoiceForLabel(voiceLabel);
        }

        private void PlayVoiceForCallName(string label) {
            string[] splits = label.CSVSplit();
            TeamID teamID = DanceBattleUtility.CutsceneTargetTeamID();
            string voiceLabel = GetVoiceLabel(teamID, splits);
            PlayVoiceForLabel(voiceLabel);
        }

        private void PlayPlayerKillerTrickVoice(string label) {
            string[] splits = label.CSVSplit();
            // Unity's integer Random.Range excludes the upper bound, so the label code is a random
            // value from 001 to 005.
            string voiceLabel = GetVoiceLabel(TeamID.Player, splits, UnityEngine.Random.Range(1, 6), true);
            PlayVoiceForLabel(voiceLabel);
        }

        private void PlayRivalKillerTrickVoice(string label) {
            string[] splits = label.CSVSplit();
            string voiceLabel = GetVoiceLabel(TeamID.Rival, splits, UnityEngine.Random.Range(1, 6), true);
            PlayVoiceForLabel(voiceLabel);
        }

        private void PlayVoiceForPlayerCallNameOnKillerTrickPrepare(string label) {
            string[] splits = label.CSVSplit();
            // Passing -1 makes GetVoiceLabel derive the label code from the third field instead of
            // a fixed number.
            string voiceLabel = GetVoiceLabel(TeamID.Player, splits, -1, true);
            PlayVoiceForLabel(voiceLabel);
        }

        private void PlayVoiceForRivalCallNameOnKillerTrickPrepare(string label) {
            string[] splits = label.CSVSplit();
            // A string with more than three fields is skipped unless the rival killer trick is a
            // trio.
            if (splits.Length > 3 && !DanceBattleUtility.DanceBattle.RivalKillerTrick.IsTrio) {
                return;
            }
            string voiceLabel = GetVoiceLabel(TeamID.Rival, splits, -1, true);
            PlayVoiceForLabel(voiceLabel);
        }

        /// <summary>
        /// Field 1 is the speaker index and field 2 the listener index, both defaulting to 0 when
        /// absent and to 1 when not an integer. For "vo,2,3", the result is "vo_C" plus the
        /// three-digit hash code of actor 2's CharacterID, then "_" plus actor 3's. A positive
        /// labelID replaces the listener part, so 4 gives "004". splits needs at least one element.
        /// </summary>
        public static string GetVoiceLabel(TeamID teamID, string[] splits, int labelID = -1, bool isKillerTrick = false) {
            int index = 0;
            int label = 0;
            if (splits.Length > 1) { if (!int.TryParse(splits[1], out index)) { index = 1; } }
            if (splits.Length > 2) { if (!int.TryParse(splits[2], out label)) { label = 1; } }
            string characterIDText = isKillerTrick ? string.Format(characterIDFormat, DanceBattleUtility.GetCharacterIDByKillerTrickTargetIndex(teamID, index).GetHashCode()) : string.Format(characterIDFormat, DanceBattleUtility.GetCharacterIDByActorIndex(teamID, index).GetHashCode());
            string labelIDText = "";
            if (labelID > 0) {
                labelIDText = labelID.ToString("D3");
            } else {
                labelIDText = isKillerTrick ? string.Format(labelIDFormat, DanceBattleUtility.GetCharacterIDByKillerTrickTargetIndex(teamID, label).GetHashCode()) : string.Format(labelIDFormat, DanceBattleUtility.GetCharacterIDByActorIndex(teamID, label).GetHashCode());
            }
            string result = string.Join("_", new string[3] { splits[0], characterIDText, labelIDText });
            return result;
        }

        /// <summary>
        /// Returns true only when the battle's elapsed time differs from the value stored at the
        /// last true result, so repeated requests within one time value play once.
        /// </summary>
        protected override bool CheckCanPlay() {
            float nextTime = DanceBattleUtility.DanceBattle.ElapsedTime;
            if (currentTime == nextTime) { return false; }
            currentTime = nextTime;
            return true;
        }
    }
}

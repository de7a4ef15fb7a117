/*
 * A serializable pair of a team and a character that can be set in data or built with the
 * constructor, with a runtime Used flag beside it.
 */
using ValdeNor.Character;
using ValdeNor.Team;
using System;
using UnityEngine;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// デバッグ用、強制必殺技データ
    /// </summary>
    [Serializable]
    public class ForceKillerTrickData
    {
        /// <summary>
        /// <para>ストーリーで使用する</para>
        /// </summary>
        public ForceKillerTrickData(TeamID teamID, CommonEnums.CharacterID characterID)
        {
            this.teamID    = teamID;
            this.characterID = characterID;
        }

        /// <summary>
        /// 必殺技発生チーム
        /// </summary>
        public TeamID TeamID => teamID;

        /// <summary>
        /// 必殺技参加キャラクターのキャラクターID
        /// </summary>
        public CommonEnums.CharacterID CharacterID => characterID;

        /// <summary>
        /// An auto-property, so Unity does not serialize it; it starts false on each new instance
        /// and nothing in this class changes it.
        /// </summary>
        public bool Used { get; set; }

        [SerializeField]
        private TeamID teamID;
        [SerializeField]
        private CommonEnums.CharacterID characterID;
    }
}

/*
 * Static holder that is never instantiated and only scopes the serialized DancerData type. The
 * rival team info in dance/play carries an array of these dancers, each with a card, a character,
 * a costume, three stat values and a skill.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// The rival team of a dance battle.
    /// </summary>
    public static class RivalTeamData
    {
        /// <summary>
        /// A dancer of the rival team.
        /// </summary>
        [Serializable]
        public class DancerData
        {
            [SerializeField] private int card_id;
            [SerializeField] private int character_id;
            [SerializeField] private int costume_id;
            [SerializeField] private int card_attribute;
            /// <summary>
            /// active, stylish and elegant are the same three values that SelectDancerData and
            /// ResultCardParamsData carry for the user's own dancers and cards.
            /// </summary>
            [SerializeField] private int active;
            [SerializeField] private int stylish;
            [SerializeField] private int elegant;
            [SerializeField] private UseSkillData skill;

            public int CardId => this.card_id;
            public int CharacterId => this.character_id;
            public int CostumeId => this.costume_id;
            public int CardAttribute => this.card_attribute;
            public int Active => this.active;
            public int Stylish => this.stylish;
            public int Elegant => this.elegant;
            public UseSkillData Skill => this.skill;
        }
    }
}

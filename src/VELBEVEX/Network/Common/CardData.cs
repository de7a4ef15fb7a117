/*
 * Serializable card record used inside server responses. Private fields named as the response keys
 * are exposed through read-only getters, and the center skill sits in a nested record of the same
 * kind.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A card the user holds, as the server sends it.
    /// </summary>
    [Serializable]
    public class CardData
    {
        /// <summary>
        /// [SerializeField] makes Unity serialize these private fields under their own names, so
        /// each name is the key read.
        /// </summary>
        [SerializeField] private int card_id;
        [SerializeField] private string card_name;
        /// <summary>
        /// Level and exp come as separate fields, card_level with max_level and card_exp with
        /// need_exp, and no rule between them is enforced here.
        /// </summary>
        [SerializeField] private int card_level;
        [SerializeField] private int max_level;
        [SerializeField] private int card_exp;
        [SerializeField] private int need_exp;
        [SerializeField] private int character_id;
        [SerializeField] private int rarity;
        [SerializeField] private int card_attribute;
        [SerializeField] private int active;
        [SerializeField] private int stylish;
        [SerializeField] private int elegant;
        [SerializeField] private int limit_break_count;
        /// <summary>
        /// The same open rate that the skill tree open commands return.
        /// </summary>
        [SerializeField] private int skill_tree_open_rate;
        [SerializeField] private bool is_illust_changed;
        /// <summary>
        /// A nested object, not an id, so the skill's name and description come with the card.
        /// </summary>
        [SerializeField] private CenterSkillData center_skill;

        /// <summary>
        /// Getters only, so code outside this class cannot change a card after it is read.
        /// </summary>
        public int CardId => this.card_id;
        public string CardName => this.card_name;
        public int CardLevel => this.card_level;
        public int MaxLevel => this.max_level;
        public int CardExp => this.card_exp;
        public int NeedExp => this.need_exp;
        public int CharacterId => this.character_id;
        public int Rarity => this.rarity;
        public int CardAttribute => this.card_attribute;
        public int Active => this.active;
        public int Stylish => this.stylish;
        public int Elegant => this.elegant;
        public int LimitBreakCount => this.limit_break_count;
        public int SkillTreeOpenRate => this.skill_tree_open_rate;
        public bool IsIllustChanged => this.is_illust_changed;
        public CenterSkillData CenterSkill => this.center_skill;

        /// <summary>
        /// The card's center skill.
        /// </summary>
        [Serializable]
        public class CenterSkillData
        {
            /// <summary>
            /// Serialized under its own names, like the outer fields.
            /// </summary>
            [SerializeField] private int skill_id;
            [SerializeField] private string skill_name;
            [SerializeField] private string skill_description;

            public int SkillId => this.skill_id;
            public string SkillName => this.skill_name;
            public string SkillDescription => this.skill_description;
        }
    }
}

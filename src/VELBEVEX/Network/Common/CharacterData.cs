using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A character the user has: killer tricks, soul links and costumes.
    /// </summary>
    [Serializable]
    public class CharacterData
    {
        [SerializeField] private int character_id;
        [SerializeField] private KillerTrickData[] killer_trick_list;
        [SerializeField] private SoulLinkData[] soul_link_list;
        [SerializeField] private CostumeData[] costume_list;

        public int CharacterId => this.character_id;
        public KillerTrickData[] KillerTrickList => this.killer_trick_list;
        public SoulLinkData[] SoulLinkList => this.soul_link_list;
        public CostumeData[] CostumeList => this.costume_list;

        /// <summary>
        /// The soul link with one other character: its level and experience.
        /// </summary>
        [Serializable]
        public class SoulLinkData
        {
            [SerializeField] private int character_id;
            [SerializeField] private int soul_link;
            [SerializeField] private int current_exp;
            [SerializeField] private int next_max_exp;

            public int CharacterId => this.character_id;
            public int SoulLink => this.soul_link;
            public int CurrentExp => this.current_exp;
            public int NextMaxExp => this.next_max_exp;
        }
    }
}

/*
 * Serialized pairing of a character id with the killer trick it gained. dance/result uses it
 * directly, and dancer/use_soul_link_item uses it through an empty subclass.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A killer trick a character got.
    /// </summary>
    [Serializable]
    public class KillerTrickResultData
    {
        [SerializeField] private int character_id;
        [SerializeField] private KillerTrickData get_killer_trick;

        public int CharacterId => this.character_id;
        public KillerTrickData GetKillerTrick => this.get_killer_trick;
    }
}

/*
 * Serialized record pairing a character id with the costume it received, filled by Unity
 * serialization and read back through getter-only properties.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A costume a character got.
    /// </summary>
    [Serializable]
    public class CostumeResultData
    {
        [SerializeField] private int character_id;
        [SerializeField] private CostumeData get_costume;

        public int CharacterId => this.character_id;
        public CostumeData GetCostume => this.get_costume;
    }
}

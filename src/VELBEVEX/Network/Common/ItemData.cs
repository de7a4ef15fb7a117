/*
 * Serialized description of one held item. Unity serialization fills its private fields, and
 * getter-only properties read them back, so nothing outside serialization can change them.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// An item and how many of it the user holds.
    /// </summary>
    [Serializable]
    public class ItemData
    {
        [SerializeField] private int item_id;
        [SerializeField] private int item_type;
        [SerializeField] private string item_name;
        /// <summary>
        /// item_count is the amount held; RewardData keeps a separate add_count for amounts given.
        /// </summary>
        [SerializeField] private int item_count;
        [SerializeField] private int item_effect_type;
        [SerializeField] private int item_effect_value;

        public int ItemId => this.item_id;
        public int ItemType => this.item_type;
        public string ItemName => this.item_name;
        public int ItemCount => this.item_count;
        public int ItemEffectType => this.item_effect_type;
        public int ItemEffectValue => this.item_effect_value;
    }
}

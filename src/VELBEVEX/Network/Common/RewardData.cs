/*
 * Serialized reward entry naming a given item and the amount added. The reward lists of
 * dance/result, the soul link reward list and use_soul_link_item all share it.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A reward given: the item and how many were added.
    /// </summary>
    [Serializable]
    public class RewardData
    {
        [SerializeField] private int item_id;
        [SerializeField] private int item_type;
        [SerializeField] private int item_effect_type;
        [SerializeField] private string item_name;
        /// <summary>
        /// add_count is the amount this reward added, not the total held.
        /// </summary>
        [SerializeField] private int add_count;

        public int ItemId => this.item_id;
        public int ItemType => this.item_type;
        public int ItemEffectType => this.item_effect_type;
        public string ItemName => this.item_name;
        public int AddCount => this.add_count;
    }
}

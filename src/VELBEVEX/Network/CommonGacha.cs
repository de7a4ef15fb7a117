/*
 * Static container that scopes the serialized CostData type, one way to draw a gacha. It holds a
 * count type, a discount type, a cost type and value, discount counters and a ticket id.
 * Everything is read-only once Unity serialization has filled the private fields.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// The gacha shapes that several commands share.
    /// </summary>
    public static class CommonGacha
    {
        /// <summary>
        /// One way to draw a gacha and its cost.
        /// </summary>
        [Serializable]
        public class CostData
        {
            [SerializeField] private int gacha_count_type;
            [SerializeField] private int discount_type;
            [SerializeField] private int cost_type;
            [SerializeField] private int cost_value;
            /// <summary>
            /// discount_num and remaining_discount_num are stored independently; nothing here keeps
            /// the remaining count at or below the total.
            /// </summary>
            [SerializeField] private int discount_num;
            [SerializeField] private int remaining_discount_num;
            [SerializeField] private int discount_value;
            [SerializeField] private int ticket_id;

            public int GachaCountType => this.gacha_count_type;
            public int DiscountType => this.discount_type;
            public int CostType => this.cost_type;
            public int CostValue => this.cost_value;
            public int DiscountNum => this.discount_num;
            public int RemainingDiscountNum => this.remaining_discount_num;
            public int DiscountValue => this.discount_value;
            public int TicketId => this.ticket_id;
        }
    }
}

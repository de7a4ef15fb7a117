/*
 * Defines the call that exchanges stars for a shop product. The constructor sends the product id
 * in a RequestBody through the Command base. The response describes the item received: its id,
 * type, product name, a count and a previous count. For a pack, pack_info_list lists each
 * contained item with its own id, name and count.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// shop/item_exchange: exchanges stars for an item.
    /// </summary>
    public class ShopItemExchange : Command<ShopItemExchange.ResponseBody, ShopItemExchange.ResponseBody.BasicData>
    {
        /// <summary>
        /// Takes only the product id; the price and the quantity are not part of the request.
        /// </summary>
        public ShopItemExchange(int shopProductId) : base(new RequestBody(shopProductId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int shop_product_id;

            public RequestBody(int shopProductId)
            {
                this.shop_product_id = shopProductId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private int item_id;
                [SerializeField] private int item_type;
                [SerializeField] private string product_name;
                [SerializeField] private int item_count;
                /// <summary>
                /// item_count and previous_count are both reported as sent, and nothing here
                /// derives one from the other, so any difference shown to the user is worked out by
                /// the reader.
                /// </summary>
                [SerializeField] private int previous_count;
                /// <summary>
                /// The pack list is read as sent; whether it is empty, missing or filled for a
                /// product that is not a pack is not checked here.
                /// </summary>
                [SerializeField] private PackInfoData[] pack_info_list;

                public int ItemId => this.item_id;
                public int ItemType => this.item_type;
                public string ProductName => this.product_name;
                public int ItemCount => this.item_count;
                public int PreviousCount => this.previous_count;
                public PackInfoData[] PackInfoList => this.pack_info_list;

                /// <summary>
                /// An item of the pack.
                /// </summary>
                [Serializable]
                public class PackInfoData
                {
                    /// <summary>
                    /// Pack entries carry an id, name and count but no item type, unlike the
                    /// top-level fields.
                    /// </summary>
                    [SerializeField] private int item_id;
                    [SerializeField] private string item_name;
                    [SerializeField] private int item_count;

                    public int ItemId => this.item_id;
                    public string ItemName => this.item_name;
                    public int ItemCount => this.item_count;
                }
            }
        }
    }
}

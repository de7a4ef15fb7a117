/*
 * Describes the shop/purchase_buy call, which sends a bought product together with its receipt and
 * gets back the resulting user data. The constructor wraps its four string arguments in a
 * RequestBody and hands it to the base Command. The response reports the product name,
 * previous_count and one bonus item.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// shop/purchase_buy: gives the stars of a purchase.
    /// </summary>
    public class ShopPurchaseBuy : Command<ShopPurchaseBuy.ResponseBody, ShopPurchaseBuy.ResponseBody.BasicData>
    {
        /// <summary>
        /// The arguments pass straight through into RequestBody in the same order, with no check or
        /// change along the way.
        /// </summary>
        public ShopPurchaseBuy(string productId, string receipt, string adid, string idfv) : base(new RequestBody(productId, receipt, adid, idfv))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private string product_id;
            [SerializeField] private string receipt;
            [SerializeField] private string adid;
            [SerializeField] private string idfv;

            /// <summary>
            /// Each argument is stored unchanged in the serialized field of the matching name; a
            /// null argument stays null.
            /// </summary>
            public RequestBody(string productId, string receipt, string adid, string idfv)
            {
                this.product_id = productId;
                this.receipt = receipt;
                this.adid = adid;
                this.idfv = idfv;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private Common.UserData user_data;
                [SerializeField] private string product_name;
                /// <summary>
                /// previous_count is only carried as received; nothing in this class derives
                /// anything from it.
                /// </summary>
                [SerializeField] private int previous_count;
                [SerializeField] private BonusInfoData bonus_info;

                public Common.UserData UserData => this.user_data;
                public string ProductName => this.product_name;
                public int PreviousCount => this.previous_count;
                public BonusInfoData BonusInfo => this.bonus_info;

                /// <summary>
                /// The bonus item of the product.
                /// </summary>
                [Serializable]
                public class BonusInfoData
                {
                    /// <summary>
                    /// This nested BonusInfoData has the same three fields as ShopProductList's but
                    /// is a distinct type.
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

/*
 * Describes the shop/purchase_check call, which asks whether a product may be bought. The
 * constructor packs the age type, product id, currency code, price and locale into a RequestBody
 * for the base Command. The response returns a check_type int and a nonce string.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// shop/purchase_check: whether the user may buy a product.
    /// </summary>
    public class ShopPurchaseCheck : Command<ShopPurchaseCheck.ResponseBody, ShopPurchaseCheck.ResponseBody.BasicData>
    {
        /// <summary>
        /// The arguments are forwarded in order, without validation, to RequestBody.
        /// </summary>
        public ShopPurchaseCheck(int ageType, string productId, string currencyCode, float price, string locale) : base(new RequestBody(ageType, productId, currencyCode, price, locale))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int age_type;
            [SerializeField] private string product_id;
            [SerializeField] private string currency_code;
            /// <summary>
            /// price is sent as a float, the same type ShopItemList uses for item_price.
            /// </summary>
            [SerializeField] private float price;
            [SerializeField] private string locale;

            public RequestBody(int ageType, string productId, string currencyCode, float price, string locale)
            {
                this.age_type = ageType;
                this.product_id = productId;
                this.currency_code = currencyCode;
                this.price = price;
                this.locale = locale;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private int check_type;
                /// <summary>
                /// nonce is handed out unchanged through Nonce; this class neither reads nor checks
                /// it.
                /// </summary>
                [SerializeField] private string nonce;

                public int CheckType => this.check_type;
                public string Nonce => this.nonce;
            }
        }
    }
}

/*
 * Describes the shop/product_list call, which returns the products that can be bought, in the same
 * Command shape as the other shop calls. No constructor is declared, so no request body is passed
 * to the base. BasicData holds the user data, an event flag and an array of ProductShopData, and
 * each product carries exactly one BonusInfoData. The values sit in private [SerializeField]
 * fields that are exposed read-only.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// shop/product_list: the stars to buy.
    /// </summary>
    public class ShopProductList : Command<ShopProductList.ResponseBody, ShopProductList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private Common.UserData user_data;
                [SerializeField] private bool is_event_active;
                /// <summary>
                /// product_shop_list is the only array in this response, and its order is left
                /// exactly as it arrives.
                /// </summary>
                [SerializeField] private ProductShopData[] product_shop_list;

                public Common.UserData UserData => this.user_data;
                public bool IsEventActive => this.is_event_active;
                public ProductShopData[] ProductShopList => this.product_shop_list;

                /// <summary>
                /// A product of the store.
                /// </summary>
                [Serializable]
                public class ProductShopData
                {
                    /// <summary>
                    /// product_id is a string here, whereas ShopItemList keys its entries by an int
                    /// shop_product_id.
                    /// </summary>
                    [SerializeField] private string product_id;
                    [SerializeField] private string product_name;
                    [SerializeField] private int product_count;
                    [SerializeField] private int product_image_id;
                    [SerializeField] private int purchase_limit;
                    /// <summary>
                    /// purchase_deadline is kept as an unparsed string, the same way ShopItemList
                    /// keeps exchange_deadline.
                    /// </summary>
                    [SerializeField] private string purchase_deadline;
                    [SerializeField] private bool is_sale_image;
                    /// <summary>
                    /// Each product holds a single bonus_info object, not an array, unlike the
                    /// pack_info_list of ShopItemList.
                    /// </summary>
                    [SerializeField] private BonusInfoData bonus_info;

                    public string ProductId => this.product_id;
                    public string ProductName => this.product_name;
                    public int ProductCount => this.product_count;
                    public int ProductImageId => this.product_image_id;
                    public int PurchaseLimit => this.purchase_limit;
                    public string PurchaseDeadline => this.purchase_deadline;
                    public bool IsSaleImage => this.is_sale_image;
                    public BonusInfoData BonusInfo => this.bonus_info;
                }

                /// <summary>
                /// The bonus item of a product.
                /// </summary>
                [Serializable]
                public class BonusInfoData
                {
                    /// <summary>
                    /// This BonusInfoData is its own type, separate from ShopPurchaseBuy's, even
                    /// though the fields match, so a value of one cannot be assigned to the other
                    /// without copying it field by field.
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

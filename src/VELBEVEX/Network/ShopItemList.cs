/*
 * Describes the shop/item_list call as a Command whose response is ResponseBody, with the nested
 * BasicData as its data type. No constructor is declared, so the implicit one calls the
 * parameterless base constructor and passes no request body. BasicData carries the user data, an
 * event flag and an array of ItemShopData entries, and each entry can list its pack contents as
 * PackInfoData. Every class is [Serializable] and keeps its values in private [SerializeField]
 * fields behind get-only properties, so nothing here changes a value once it has been read.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// shop/item_list: the items to exchange for stars.
    /// </summary>
    public class ShopItemList : Command<ShopItemList.ResponseBody, ShopItemList.ResponseBody.BasicData>
    {
        /// <summary>
        /// ResponseBody only fixes ApiResponse's type argument to BasicData, which lets Command
        /// name both the response and its data type through this one nesting.
        /// </summary>
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Unity serializes private fields marked [SerializeField], and the field name is
                /// the serialized key, so renaming one of these snake_case fields changes which
                /// value it receives.
                /// </summary>
                [SerializeField] private Common.UserData user_data;
                [SerializeField] private bool is_event_active;
                [SerializeField] private ItemShopData[] item_shop_list;

                public Common.UserData UserData => this.user_data;
                public bool IsEventActive => this.is_event_active;
                public ItemShopData[] ItemShopList => this.item_shop_list;

                /// <summary>
                /// An item of the shop.
                /// </summary>
                [Serializable]
                public class ItemShopData
                {
                    /// <summary>
                    /// shop_product_id is an int here, while ShopProductList uses a string
                    /// product_id, so the two lists cannot share an id type.
                    /// </summary>
                    [SerializeField] private int shop_product_id;
                    [SerializeField] private int item_id;
                    [SerializeField] private int item_type;
                    [SerializeField] private string product_name;
                    /// <summary>
                    /// item_price is a float, while the count and limit fields beside it are ints.
                    /// </summary>
                    [SerializeField] private float item_price;
                    [SerializeField] private int product_count;
                    [SerializeField] private string promotional_text;
                    [SerializeField] private int exchange_limit;
                    /// <summary>
                    /// exchange_deadline stays a raw string; nothing in this class parses it into a
                    /// date.
                    /// </summary>
                    [SerializeField] private string exchange_deadline;
                    [SerializeField] private bool is_sale_image;
                    /// <summary>
                    /// pack_info_list holds PackInfoData, which is declared beside ItemShopData in
                    /// BasicData rather than inside it.
                    /// </summary>
                    [SerializeField] private PackInfoData[] pack_info_list;

                    public int ShopProductId => this.shop_product_id;
                    public int ItemId => this.item_id;
                    public int ItemType => this.item_type;
                    public string ProductName => this.product_name;
                    public float ItemPrice => this.item_price;
                    public int ProductCount => this.product_count;
                    public string PromotionalText => this.promotional_text;
                    public int ExchangeLimit => this.exchange_limit;
                    public string ExchangeDeadline => this.exchange_deadline;
                    public bool IsSaleImage => this.is_sale_image;
                    /// <summary>
                    /// PackInfoList returns the array instance held by the field, so a caller that
                    /// changes its elements changes them for every other reader too.
                    /// </summary>
                    public PackInfoData[] PackInfoList => this.pack_info_list;
                }

                /// <summary>
                /// An item of a pack.
                /// </summary>
                [Serializable]
                public class PackInfoData
                {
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

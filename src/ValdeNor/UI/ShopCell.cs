/*
 * Controls one shop list cell, set up either as a product bought with real money or as an item
 * exchanged for star fragments, recorded in cellType as 0 or 1. Each Initialize overload fills the
 * texts, shows the widgets for its kind and applies the deadline and purchase-limit display. It
 * then loads icons through SetSprites and any bonus or pack rows, calling endAction once every
 * icon of the cell is set. The purchase button routes to the shop's purchase confirmation for
 * products, or to an exchange or not-enough-stars popup for items, using the stored values.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using VELBEVEX.Network;
using ValdeNor.LocalizeText;
using ValdeNor.Menu;

namespace ValdeNor.UI
{
	/// <summary>それぞれの商品データが保持されているセルの制御を行う</summary>
	public class ShopCell : MonoBehaviour
	{
		[SerializeField]
		private Button purchaseButton = default;
		[SerializeField]
		private Text nameText = default;
		[SerializeField]
		private Text countText = default;
		/// <summary>購入可能個数テキスト</summary>
		[SerializeField]
		private Text availableLimitText = default;
		[SerializeField]
		private Text dateLimitText = default;
		[SerializeField]
		private GameObject deadlineBaseObj = default;
		[SerializeField]
		private Text purchasePriceText = default;
		[SerializeField]
		private Text exchangePriceText = default;
		[SerializeField]
		private Image currencyIcon = default;
		[SerializeField]
		private GameObject raycastBlockObj = default;
		[SerializeField]
		private Text promotionalText = default;
		[SerializeField]
		private GameObject bonusObj = default;
		[SerializeField]
		private GameObject bonusBaseObj = default;
		[SerializeField]
		private Image saleImage = default;
		[SerializeField]
		private Image iconImage = default;
		[SerializeField]
		private Button detailButton = default;
		[SerializeField]
		private GameObject detailWindow = default;
		[SerializeField]
		private Transform detailParent = default;
		[SerializeField]
		private Button closeButton = default;

		/// <summary>
		/// 0 after the product overload and 1 after the exchange overload; OnPurchaseButtonClick
		/// branches on it.
		/// </summary>
		private int cellType;
		private int itemId;
		private int shopProductId;
		/// <summary>
		/// A negative value means no limit and hides the limit text; 0 means sold out and blocks
		/// purchasing.
		/// </summary>
		private int availableLimit;
		private float purchasePrice;
		private string productId = string.Empty;
		private string currencyCode;
		private float itemPrice;
		private string itemName;
		private int itemType;
		private int productCount;
		private Shop shop;
        private PribeDex.ProductInfo productInfo;

		/// <summary>
		/// ショップの星欠片商品のそれぞれのセルの初期化を行う
		/// </summary>
		/// <param name="data">商品データ</param>
		/// <param name="shop">ショップのスクリプト</param>
        /// <param name="productInfo">ボタンに表示する値段用のデータ</param>
        public void Initialize(ShopProductList.ResponseBody.BasicData.ProductShopData data, Shop shop, PribeDex.ProductInfo productInfo, System.Action endAction = null)
		{
			this.shop = shop;
			cellType = 0;
            this.productInfo = productInfo;

            // When productInfo is null, a fixed price, price label and JPY currency are used
            // instead, and the null productInfo is still passed on at purchase.
            if (this.productInfo != null)
            {
                purchasePrice = productInfo.price;
                purchasePriceText.text = productInfo.displayedPrice;
				currencyCode = productInfo.currency;
            }
            else
            {
                purchasePrice = 480;
                purchasePriceText.text = "480円";
				currencyCode = "JPY";
            }

			productId = data.ProductId;
			nameText.text = data.ProductName;
			countText.text = data.ProductCount.ToString();
			productCount = data.ProductCount;
			availableLimit = data.PurchaseLimit;
			itemId = data.ProductImageId;
			saleImage.gameObject.SetActive(data.IsSaleImage);
			purchasePriceText.gameObject.SetActive(true);
			exchangePriceText.gameObject.SetActive(false);
			currencyIcon.gameObject.SetActive(false);
			detailButton.gameObject.SetActive(false);
			promotionalText.gameObject.SetActive(false);

			// A null or empty deadline hides the deadline area; otherwise the deadline string is
			// inserted into the localized format.
			if(string.IsNullOrEmpty(data.PurchaseDeadline))
			{
				deadlineBaseObj.SetActive(false);
			}
			else
			{
				deadlineBaseObj.SetActive(true);
				dateLimitText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.PurchaseDeadline), data.PurchaseDeadline);
			}

			// For example, a limit of 3 shows the remaining count and leaves the cell clickable,
			// while 0 shows the count and activates raycastBlockObj over the cell.
			if(availableLimit >= 0)
			{
				availableLimitText.gameObject.SetActive(true);
				availableLimitText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.AvailablePurchases), availableLimit);

				raycastBlockObj.SetActive(availableLimit == 0 ? true : false);
			}
			else
			{
				availableLimitText.gameObject.SetActive(false);
				raycastBlockObj.SetActive(false);
			}

            // A bonus row is shown only when bonus info exists and has a name; endAction then
            // waits for the main icon and then the bonus icon, one after the other.
            if (data.BonusInfo != null && !string.IsNullOrEmpty(data.BonusInfo.ItemName))
            {
                bonusObj.SetActive(true);

				// isStar true makes SetSprites use the star icon cache and the shop image path,
				// which only product cells use.
				SetSprites(itemId, iconImage, true, () => {
					bonusBaseObj.GetComponent<ShopBonusCell>().Initialize(shop, data.BonusInfo.ItemName, data.BonusInfo.ItemCount, data.BonusInfo.ItemId, () => {
						if(endAction != null) endAction();
					});
				});
			}
			else
			{
				SetSprites(itemId, iconImage, true, endAction);
				bonusObj.SetActive(false);
			}
		}

		/// <summary>
		/// ショップの星のかけらと交換できるアイテムのそれぞれのセルの初期化を行う
		/// </summary>
		/// <param name="data">商品データ</param>
		/// <param name="shop">ショップのスクリプト</param>
		public void Initialize(ShopItemList.ResponseBody.BasicData.ItemShopData data, Shop shop, System.Action endAction = null)
		{
			this.shop = shop;
			cellType = 1;
			int endCount = 0;
			itemName = data.ProductName;
			nameText.text = itemName;
			exchangePriceText.text = data.ItemPrice.ToString();
			// Kept as a float and compared against the user's star total at click time, then cast
			// to int for the popups.
			itemPrice = data.ItemPrice;
			countText.text = data.ProductCount.ToString();
			productCount = data.ProductCount;
			promotionalText.text = data.PromotionalText;
			itemId = data.ItemId;
			availableLimit = data.ExchangeLimit;

			shopProductId = data.ShopProductId;
			itemType = data.ItemType;
			saleImage.gameObject.SetActive(data.IsSaleImage);
			purchasePriceText.gameObject.SetActive(false);
			exchangePriceText.gameObject.SetActive(true);
			currencyIcon.gameObject.SetActive(true);
			promotionalText.gameObject.SetActive(true);
			bonusObj.SetActive(false);
			detailWindow.SetActive(false);

			if(string.IsNullOrEmpty(data.ExchangeDeadline))
			{
				deadlineBaseObj.SetActive(false);
			}
			else
			{
				deadlineBaseObj.SetActive(true);
				dateLimitText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.ExchangeDeadline), data.ExchangeDeadline);
			}

			if(availableLimit >= 0)
			{
				availableLimitText.gameObject.SetActive(true);
				availableLimitText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.AvailablePurchases), availableLimit);

				raycastBlockObj.SetActive(availableLimit == 0 ? true : false);
			}
			else
			{
				availableLimitText.gameObject.SetActive(false);
				raycastBlockObj.SetActive(false);
			}

            if (data.PackInfoList != null && data.PackInfoList.Length > 0)
            {
                detailButton.gameObject.SetActive(true);
                // Pack rows left on this reused cell by an earlier Initialize are destroyed before
                // the new ones are built.
                foreach (Transform child in detailParent)
                {
                    Destroy(child.gameObject);
                }
                SetSprites(itemId, iconImage, false, () => {
                    // One copy of bonusBaseObj is made per pack entry. endCount is captured by
                    // every callback and reaches the pack length only when all rows have their
                    // icons, so with three entries endAction runs on the third callback.
                    for (int i = 0; i < data.PackInfoList.Length; i++)
                    {
                        GameObject obj = Instantiate(bonusBaseObj);
                        obj.transform.SetParent(detailParent, false);
                        obj.GetComponent<ShopBonusCell>().Initialize(shop, data.PackInfoList[i].ItemName, data.PackInfoList[i].ItemCount, data.PackInfoList[i].ItemId, () => {
                            endCount++;
                            if(endCount == data.PackInfoList.Length){ if (endAction != null) endAction(); }
                        });
                    }
                });
            }
            else
            {
				// Without packs the detail button is hidden, and endAction follows the main icon
				// alone.
				SetSprites(itemId, iconImage, false, endAction);

				detailButton.gameObject.SetActive(false);
            }
		}

		/// <summary>
		/// Sets targetImage to the icon for itemId at large size, taking it from the star cache or
		/// the item cache according to isStar. On a miss it loads from the matching asset path, and
		/// endAction runs once the sprite is set.
		/// </summary>
		private void SetSprites(int itemId, Image targetImage, bool isStar, System.Action endAction = null)
		{
			targetImage.rectTransform.sizeDelta = ValdeNor.Item.ItemManager.Instance.GetIconSize(Item.ItemIconSize.Large);

			if (isStar && shop.starIconDictionary.ContainsKey(itemId))
			{
				targetImage.sprite = shop.starIconDictionary[itemId];
				if (endAction != null) endAction();
			}
			else if (!isStar && shop.iconDictionary.ContainsKey(itemId))
			{
				targetImage.sprite = shop.iconDictionary[itemId];
				if (endAction != null) endAction();
			}
			else
			{
				var imgPath = isStar ? AssetPath.ShopItemImage(itemId) : AssetPath.ItemImage(itemId);

                ValdeNor.Item.ItemManager.Instance.LoadResourcesData(imgPath,
                (iconSprite) =>
                {
                    // A missing asset clears the sprite, sets the image color to white, and still
                    // calls endAction.
                    if (iconSprite == null)
                    {
                        targetImage.sprite = null;
                        targetImage.color = Color.white;

                        if (endAction != null) endAction();
                        return;
                    }

                    if (targetImage == null)
                    {
                        return;
                    }

                    targetImage.sprite = iconSprite;

                    // The cache is checked again because another cell may have stored the same
                    // item ID while this load was pending.
                    if (isStar && !shop.starIconDictionary.ContainsKey(itemId))
                    {
                        shop.starIconDictionary.Add(itemId, iconSprite);
                    }
                    if (!isStar && !shop.iconDictionary.ContainsKey(itemId))
                    {
                        shop.iconDictionary.Add(itemId, iconSprite);
                    }

                    if (endAction != null) endAction();
                });
            }
		}

		/// <summary>
		/// 購入ボタンが押された時の処理を行う
		/// </summary>
		private void OnPurchaseButtonClick(Unit unit)
		{
			// Guards the sold-out case in addition to raycastBlockObj.
			if (availableLimit == 0)
			{
				return;
			}

			if (cellType == 0)
			{
				CRI.Adx2.SoundManager.PlaySe("SE_SYS_MONEY_IN_DECIDE", 0f, 0f, 0f, 1f, 0f, null, null);
				shop.PurchasePendingConfirmation(0, productId, currencyCode, purchasePrice, productInfo);
			}
			else if (cellType == 1)
			{
				CRI.Adx2.SoundManager.PlaySe("SE_SYS_DECIDE", 0f, 0f, 0f, 1f, 0f, null, null);
				// Whether the user's star total covers the price decides between the exchange
				// confirmation and the shortage popup; for example, a total of 50 against a price
				// of 80 shows the shortage popup.
				if (ValdeNor.User.UserMaster.UserData.StarSum >= itemPrice)
				{
					shop.ShowPurchaseCheckPopup(itemName, (int)itemPrice, itemId, shopProductId, itemType, productCount);
				}
				else
				{
					shop.ShowNotEnoughStarPopup(itemName, (int)itemPrice);
				}
			}
		}

		private void Start()
		{
			// The scene joined the cell's purchase, detail and close buttons.
			purchaseButton.OnClickAsObservable().Subscribe(OnPurchaseButtonClick).AddTo(this);
			detailButton.OnClickAsObservable().Subscribe(OnDetailButtonClick).AddTo(this);
			closeButton.OnClickAsObservable().Subscribe(OnCloseButtonClick).AddTo(this);
		}

		/// <summary>
		/// Opens the pack contents built by the exchange overload; the close button hides them
		/// again.
		/// </summary>
		private void OnDetailButtonClick(Unit unit)
		{
			detailWindow.SetActive(true);
		}

		private void OnCloseButtonClick(Unit unit)
		{
			detailWindow.SetActive(false);
		}
	}
}

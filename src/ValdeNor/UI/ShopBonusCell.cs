/*
 * Row for a single bonus or pack item in a shop cell, showing its name, count and a small icon.
 * Icons are looked up by item ID in the shop's shared iconDictionary and loaded only on a miss,
 * after which the sprite is cached for later cells. endAction is called exactly once on each path,
 * which lets ShopCell count finished rows.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Menu;

namespace ValdeNor.UI
{
    /// <summary>ショップのおまけ部分の設定クラス</summary>
    public class ShopBonusCell : MonoBehaviour
    {
        [SerializeField]
        private Text itemNameText = default;
        [SerializeField]
        private Text itemCountText = default;
        [SerializeField]
        private Transform itemIconParent = default;
        [SerializeField]
        private Image itemIconImage = default;

        /// <summary>
        /// ショップのおまけの初期化を行う
        /// </summary>
        /// <param name="shop">ショップのスクリプト</param>
        /// <param name="name">アイテム名</param>
        /// <param name="count">アイテムの数</param>
        /// <param name="itemId">アイテムのID</param>
        public void Initialize(Shop shop, string name, int count, int itemId, System.Action endAction = null)
        {
            itemNameText.text = name;
            itemCountText.text = count.ToString();

            itemIconImage.rectTransform.sizeDelta = ValdeNor.Item.ItemManager.Instance.GetIconSize(Item.ItemIconSize.Small);

            // A cache hit sets the sprite and calls endAction synchronously, before Initialize
            // returns.
            if (shop.iconDictionary.ContainsKey(itemId))
            {
                itemIconImage.sprite = shop.iconDictionary[itemId];

                if (endAction != null) endAction();
            }
            else
            {
                ValdeNor.Item.ItemManager.Instance.LoadResourcesData(AssetPath.ItemImage(itemId),
                    (iconSprite) =>
                    {
                        // The image may have been destroyed while the load was pending; endAction
                        // still runs so that the caller's completion count is not left waiting.
                        if (itemIconImage == null)
                        {
                            if (endAction != null) endAction();
                            return;
                        }

                        if (iconSprite == null)
                        {
                            itemIconImage.sprite = null;
                            itemIconImage.color = Color.white;

                            if (endAction != null) endAction();
                            return;
                        }

                        itemIconImage.sprite = iconSprite;

                        // Checked again because another cell may have loaded and cached the same
                        // item ID while this load was pending.
                        if (!shop.iconDictionary.ContainsKey(itemId))
                        {
                            shop.iconDictionary.Add(itemId, iconSprite);
                        }

                        if (endAction != null) endAction();
                    });
            }
        }
    }
}

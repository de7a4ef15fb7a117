/*
 * Loads item sprites through the asset loader and creates ItemImage views from a prefab kept in
 * Resources. Both creation methods load the prefab on first use and cache it in a shared field, so
 * later calls skip the Resources lookup. Each sprite loader turns an item ID, item type or skill
 * tree type into an asset path and hands the result to a callback asynchronously. Load errors
 * reach the callback as null and are not thrown. Each load subscription is tied to this component
 * with AddTo, so it is disposed with it.
 */
using System;
using UniRx;
using UnityEngine;

namespace ValdeNor.Item
{
    /// <summary>Item管理.</summary>
    public class ItemManager : SingletonMonoBehaviour<ItemManager>
    {
        /// <summary>
        /// Stays null until the first Create call and is reused after that; if Resources.Load finds
        /// nothing it stays null, so every later call tries the load again.
        /// </summary>
        private GameObject itemImagePrefab = null;
        private string itemImagePath = "Item/ItemImage";

        /// <summary>
        /// Icon sizes are square: the enum's underlying integer is used as both width and height.
        /// </summary>
        public Vector2 GetIconSize(ItemIconSize iconSize)
        {
            return new Vector2((int)iconSize, (int)iconSize);
        }

        /// <summary>ItemImage生成.</summary>
        public ItemImage CreateItemImage(int itemID, Transform parent, Vector2 size = new Vector2(), ItemType itemType = ItemType.None, Action endAction = null)
        {
            if (itemImagePrefab == null)
            {
                itemImagePrefab = Resources.Load(itemImagePath) as GameObject;
            }
            if (itemImagePrefab != null)
            {
                var itemImageData = Instantiate(itemImagePrefab, parent);
                var itemImage = itemImageData.GetComponent<ItemImage>();
                // A zero size, which is the default, lets SetData size the image itself through
                // its third argument. Any other size turns that off and writes sizeDelta directly.
                // For example (0,0) passes true, while (128,0) passes false and sets sizeDelta to
                // width 128 and height 0.
                if (size.x == 0 && size.y == 0)
                {
                    itemImage.SetData(itemID, itemType, true, endAction);
                }
                else
                {
                    itemImage.SetData(itemID, itemType, false, endAction);
                    itemImage.GetComponent<RectTransform>().sizeDelta = size;
                }
                return itemImage;
            }

            // Reached only when the prefab could not be loaded, so callers must check for null.
            return null;
        }

        /// <summary>
        /// Uses the same cached prefab as CreateItemImage but sets no item data, so the caller
        /// fills the image later; the size is applied only when at least one component is non-zero.
        /// </summary>
        public ItemImage CreateItemImageObject(Transform parent, Vector2 size = new Vector2())
        {
            if (itemImagePrefab == null)
            {
                itemImagePrefab = Resources.Load(itemImagePath) as GameObject;
            }
            if (itemImagePrefab != null)
            {
                var itemImageData = Instantiate(itemImagePrefab, parent);
                var itemImage = itemImageData.GetComponent<ItemImage>();
                if (size.x != 0 || size.y != 0)
                {
                    itemImage.GetComponent<RectTransform>().sizeDelta = size;
                }
                return itemImage;
            }

            return null;
        }

        public void LoadItemSprite(int itemID, ItemType itemType, Action<Sprite> callBack)
        {
            // Cards use the card manager's resource data at size S, None uses the plain item image
            // path, and every other type uses the icon path for that type.
            if (itemType == ItemType.Card)
            {
                //カード画像
                ValdeNor.Card.CardManager.Instance
                    .GetCardResourceData(itemID, ValdeNor.Card.CardResourceType.Default, false, cardResourceData =>
                    {
                        // A missing card resource still calls back, with null, so the caller gets
                        // an answer either way.
                        if (cardResourceData != null)
                            callBack(cardResourceData.GetCardSprite(ValdeNor.Card.CardSizeType.S));
                        else
                            callBack(null);
                    });
            }
            else if (itemType == ItemType.None)
            {
                //その他のアイテム画像
                LoadResourcesData(AssetPath.ItemImage(itemID), callBack);
            }
            else
            {
                //アイコン画像
                LoadResourcesData(AssetPath.ItemIconImage(itemID, itemType), callBack);
            }
        }

        public void LoadSkillTreeSprite(SkillTreeItemType itemType, Action<Sprite> callBack)
        {
            LoadResourcesData(AssetPath.SkillTreeIconImage(itemType), callBack);
        }

        /// <summary>
        /// Resolves the same path as the ItemType.None branch of the three-argument overload.
        /// </summary>
        public void LoadItemSprite(int itemID, Action<Sprite> callBack)
        {
            LoadResourcesData(AssetPath.ItemImage(itemID), callBack);
        }
        
        public void LoadShopItemSprite(int itemID, Action<Sprite> callBack)
        {
            LoadResourcesData(AssetPath.ShopItemImage(itemID), callBack);
        }
        
        public void LoadResourcesData(string path, Action<Sprite> callBack)
        {
            // The loader hook passed here always chooses ignore out of the retry, critical and
            // ignore actions it is given; an error that reaches the stream is then reported as
            // null by the error handler below.
            VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<Sprite>(path, true,
                (ex, retry, critical, ignore) =>
                {
                    ignore();
                })
            .Subscribe(
                data =>
                {
                    // A null asset is reported as null, the same way as an error.
                    if (data != null)
                    {
                        Sprite clone = data;
                        callBack(clone);
                    }
                    else
                        callBack(null);
                },
                error => callBack(null)
            )
            .AddTo(this);
        }
        
        /// <summary>
        /// Variant that names an asset inside the path and takes an optional callback. Unlike the
        /// overload above, a null asset calls nothing, so the callback runs only for a loaded
        /// sprite or for an error.
        /// </summary>
        public void LoadResourcesData(string path, string assetName, Action<Sprite> callBack = null)
        {
            VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<Sprite>(path, assetName, true,
                (ex, retry, critical, ignore) =>
                {
                    ignore();
                })
            .Subscribe(
                data =>
                {
                    if (data != null)
                    {
                        Sprite clone = data;
                        callBack?.Invoke(clone);
                    }
                },
                error => callBack?.Invoke(null)
            )
            .AddTo(this);
        }

        /// <summary>表示が「所持-」にするものは、ここに記載しない</summary>
        public bool IsNotActiveItemCount(SkillTreeItemType type)
        {
            // Returns false for Active, Elegant and Stylish and true for every other value.
            switch (type)
            {
                default:
                    return true;

                case SkillTreeItemType.Active:
                case SkillTreeItemType.Elegant:
                case SkillTreeItemType.Stylish:
                    return false;
            }
        }
        /// <summary>表示が「所持-」にするものは、ここに記載しない</summary>
        public bool IsNotActiveItemCount(ItemType type)
        {
            // Only the types listed below return false; any type not listed falls to default and
            // returns true.
            switch (type)
            {
                default:
                    return true;
                
                case ItemType.None:
                case ItemType.Item:
                case ItemType.Ticket:
                case ItemType.Material:
                case ItemType.InGame:
                case ItemType.Point:
                case ItemType.StarDust:
                case ItemType.SoulLink:
                case ItemType.Card:
                case ItemType.FreeStar:
                case ItemType.Star:
                    return false;
            }
        }
    }
}

/*
 * An item icon whose ID and sprite are set either from a sprite already loaded or through
 * ItemManager's asynchronous loader. The Image is looked up lazily, and RequireComponent keeps one
 * on the same object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Item
{
	/// <summary>
	/// アイテムのアイコン画像（ItemManagerがプレハブから生成する）
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class ItemImage : MonoBehaviour
	{
		[SerializeField] private Image image = null;

		/// <summary>表示しているアイテムID</summary>
		public int ItemID { get; private set; }

		private Image Image
		{
			get
			{
				// Falls back to the Image on this object when the serialized reference is empty.
				if (image == null) { image = GetComponent<Image>(); }
				return image;
			}
		}

		/// <summary>アイテムIDと種類からアイコンを読み込んで表示する。読み込み後にendActionを呼ぶ</summary>
		/// <param name="isPreserveAspect">縦横比を保って枠に収めるか</param>
		public void SetData(int itemID, ItemType itemType, bool isPreserveAspect, Action endAction = null)
		{
			// ItemID changes at once, before the sprite arrives.
			ItemID = itemID;
			Image.preserveAspect = isPreserveAspect;
			ItemManager.Instance.LoadItemSprite(itemID, itemType, sprite =>
			{
				// The image may have been destroyed while the sprite was loading.
				if (this == null) { return; }
				Image.sprite = sprite;
				// endAction runs only after the sprite is set, and not at all if the image was
				// destroyed first.
				endAction?.Invoke();
			});
		}

		/// <summary>読み込み済みのアイコンを表示する</summary>
		/// <param name="isPreserveAspect">縦横比を保って枠に収めるか</param>
		public void SetData(int itemID, bool isPreserveAspect, Sprite sprite)
		{
			ItemID = itemID;
			Image.preserveAspect = isPreserveAspect;
			Image.sprite = sprite;
		}

		/// <summary>アイコンのアルファ値を変更する</summary>
		public void SetSpriteColorAlpha(float alpha)
		{
			var color = Image.color;
			// Only the alpha changes; the RGB of the current tint is kept.
			Image.color = new Color(color.r, color.g, color.b, alpha);
		}
	}
}

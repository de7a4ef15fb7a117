/*
 * An item tile that is itself a Button. Each SetItemContent overload stores an ItemData and writes
 * the name and count. It then sets the icon either at once or when ItemManager's loader calls
 * back. AddItemCount later updates the stored copy and redraws the texts, and SetInteractable
 * switches both the Button state and the gray overlay. Serialized parts left unassigned are
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.UI;

namespace ValdeNor.Item
{
	/// <summary>
	/// アイテム1つ分の表示（アイコン・名前・個数・選択マーク）。押せるボタンとしても使う
	/// </summary>
	public class ItemContent : Button
	{
		[SerializeField] private Image iconImage = null;		// アイテムアイコン
		[SerializeField] private Text nameText = null;			// アイテム名
		[SerializeField] private Text countText = null;			// 個数
		[SerializeField] private Text countNameText = null;		// 個数の見出し
		[SerializeField] private GameObject selectMark = null;	// 選択中マーク
		[SerializeField] private GameObject grayOutObj = null;	// 押せない時の表示

		/// <summary>表示しているアイテムの情報</summary>
		public ItemData ItemData { get; private set; }

		/// <summary>個数の見出し（例: パラメータの上昇値）</summary>
		public string CountName
		{
			set { if (countNameText != null) { countNameText.text = value; } }
		}

		/// <summary>所持アイテムを表示する（アイコンは読み込み済みのものを使う）</summary>
		/// <param name="size">アイコンの大きさ（0ならプレハブのまま）</param>
		public void SetItemContent(ItemData data, Sprite icon, Vector2 size = new Vector2())
		{
			// A copy is kept, so AddItemCount never changes the caller's ItemData.
			ItemData = new ItemData(data);
			SetTexts(data.ItemName, data.ItemCount);
			SetIcon(icon, size);
		}

		/// <summary>所持アイテムを表示する（アイコンはここで読み込む）</summary>
		public void SetItemContent(ItemData data, Vector2 size)
		{
			ItemData = new ItemData(data);
			SetTexts(data.ItemName, data.ItemCount);
			// The texts are shown at once; the icon appears only when the loader calls back.
			ItemManager.Instance.LoadItemSprite(data.ItemID, data.ItemType, sprite => SetIcon(sprite, size));
		}

		/// <summary>報酬のアイテムを表示する</summary>
		public void SetItemContent(int itemID, ItemType itemType, int count, string itemName, Vector2 size)
		{
			ItemData = new ItemData(itemID, itemType, count, itemName);
			SetTexts(itemName, count);
			ItemManager.Instance.LoadItemSprite(itemID, itemType, sprite => SetIcon(sprite, size));
		}

		/// <summary>スキルツリーの報酬を表示する</summary>
		public void SetItemContent(SkillTreeRewardData data)
		{
			// Skill tree rewards have no item id, so the stored data uses 0 and ItemType.None,
			// with the reward value as its count.
			ItemData = new ItemData(0, ItemType.None, data.RewardValue, data.ItemName);
			SetTexts(data.ItemName, data.RewardValue);
			// Vector2.zero keeps the prefab's icon size.
			ItemManager.Instance.LoadSkillTreeSprite(data.ItemType, sprite => SetIcon(sprite, Vector2.zero));
		}

		/// <summary>同じアイテムの個数を足して表示を更新する</summary>
		public void AddItemCount(int count)
		{
			// Needs an earlier SetItemContent, because ItemData is null until one of them runs.
			ItemData.AddItemCount(count);
			SetTexts(ItemData.ItemName, ItemData.ItemCount);
		}

		/// <summary>選択中マークの表示切り替え</summary>
		public void ChangeSelectMark(bool isSelect)
		{
			if (selectMark != null) { selectMark.SetActive(isSelect); }
		}

		/// <summary>押せるかどうかの切り替え（押せない時はグレー表示）</summary>
		public void SetInteractable(bool isInteractable)
		{
			interactable = isInteractable;
			if (grayOutObj != null) { grayOutObj.SetActive(!isInteractable); }
		}

		private void SetTexts(string itemName, int count)
		{
			if (nameText != null) { nameText.text = itemName; }
			if (countText != null) { countText.text = count.ToString(); }
		}

		private void SetIcon(Sprite icon, Vector2 size)
		{
			if (iconImage == null) { return; }
			iconImage.sprite = icon;
			// Example: (0,0) keeps the prefab size, while (120,0) sets width 120 and height 0,
			// because only one component has to be nonzero.
			if (size.x != 0 || size.y != 0)
			{
				iconImage.rectTransform.sizeDelta = size;
			}
		}
	}
}

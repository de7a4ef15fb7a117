/*
 * Item data held by the client. It is built from a network item record, from plain values for
 * display, or as a copy, and afterwards the count is the only value that changes.
 */
namespace ValdeNor.Item
{
	/// <summary>
	/// 所持アイテムの情報（サーバーのアイテム情報から作る）
	/// </summary>
	public class ItemData
	{
		/// <summary>アイテムID</summary>
		public int ItemID { get; private set; }

		/// <summary>アイテムの種類</summary>
		public ItemType ItemType { get; private set; }

		/// <summary>所持数</summary>
		public int ItemCount { get; private set; }

		/// <summary>アイテム名</summary>
		public string ItemName { get; private set; }

		/// <summary>効果の種類（ItemEffectTypeの値）</summary>
		public int ItemEffectType { get; private set; }

		/// <summary>効果量</summary>
		public int ItemEffectValue { get; private set; }

		public ItemData(VELBEVEX.Network.Common.ItemData data)
		{
			ItemID = data.ItemId;
			// The network type number is cast straight to ItemType.
			ItemType = (ItemType)data.ItemType;
			ItemCount = data.ItemCount;
			ItemName = data.ItemName;
			ItemEffectType = data.ItemEffectType;
			ItemEffectValue = data.ItemEffectValue;
		}

		/// <summary>報酬などの表示用に値から作る</summary>
		public ItemData(int itemID, ItemType itemType, int itemCount, string itemName)
		{
			// Effect type and value stay 0 for items built this way.
			ItemID = itemID;
			ItemType = itemType;
			ItemCount = itemCount;
			ItemName = itemName;
		}

		/// <summary>コピーを作る</summary>
		public ItemData(ItemData data)
		{
			ItemID = data.ItemID;
			ItemType = data.ItemType;
			ItemCount = data.ItemCount;
			ItemName = data.ItemName;
			ItemEffectType = data.ItemEffectType;
			ItemEffectValue = data.ItemEffectValue;
		}

		/// <summary>所持数を加える</summary>
		public void AddItemCount(int count)
		{
			// No bounds are applied, so a negative count lowers the total.
			ItemCount += count;
		}
	}
}

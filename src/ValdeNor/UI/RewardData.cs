/*
 * UI-side reward records. Network reward data is copied into them, with its integer codes cast to
 * item enums, and PopupManager and RewardListPopup read them to decide popups and rows.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ValdeNor.UI
{
	/// <summary>報酬ポップアップに表示する報酬のデータ</summary>
	public class RewardData
	{
		public RewardData(VELBEVEX.Network.Common.RewardData data)
		{
			ItemType = (Item.ItemType)data.ItemType;
			ItemEffectType = (Item.ItemEffectType)data.ItemEffectType;
			ItemID = data.ItemId;
			AddCount = data.AddCount;
			ItemName = data.ItemName;
		}

		/// <summary>
		/// This constructor leaves ItemEffectType at its enum default.
		/// </summary>
		public RewardData(int itemType, int itemID, int addCount, string itemName)
		{
			// The cast does not validate, so an unknown code stays as that number and
			// PlayAnimation returns false for it.
			ItemType = (Item.ItemType)itemType;
			ItemID = itemID;
			AddCount = addCount;
			ItemName = itemName;
		}

		public Item.ItemType ItemType { get; set; }

		public Item.ItemEffectType ItemEffectType { get; set; }

		public int ItemID { get; set; }

		public int AddCount { get; set; }

		public string ItemName { get; set; }
	}

	public class SkillTreeRewardData
	{
		/// <summary>
		/// Here RewardValue comes from the caller; in the bulk constructor below it comes from the
		/// response.
		/// </summary>
		public SkillTreeRewardData(VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData.PanelOpenRewardData data, int rewardValue)
		{
			ItemType = (Item.SkillTreeItemType)data.RewardType;
			ItemName = data.RewardName;
			RewardValue = rewardValue;
		}
		public SkillTreeRewardData(VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData.PanelOpenRewardData data)
		{
			ItemType = (Item.SkillTreeItemType)data.RewardType;
			ItemName = data.RewardName;
			RewardValue = data.RewardValue;
		}

		public Item.SkillTreeItemType ItemType { get; set; }

		public string ItemName { get; set; }

		public int RewardValue { get; set; }
	}
}

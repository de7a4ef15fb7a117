/*
 * Fills one row of reward cards: for each row item it asks CardManager for the card's sprites,
 * initializes the item when they arrive, and counts the pending loads down, so IsReady becomes
 * true once every item has its sprites.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using VELBEVEX.Network;
using ValdeNor.Card;

namespace ValdeNor.Tutorial
{
	public class TutorialCompleteRewardColum : MonoBehaviour
	{
		[SerializeField] private TutorialRewardItem[] rewardItemRows;
		/*******************************
		 * public Properties
		 ******************************/
		public bool IsReady { get; private set; }

		/*******************************
		 * public Methods
		 ******************************/
		public void Init(TutorialCompRewardList.ResponseBody.BasicData.RewardData[] rewards, Action<int,Sprite, string, string> selected)
		{
			// The prefab held one card a row; where none were set they are made here, as children.
			if ( rewardItemRows == null || rewardItemRows.Length == 0 ) rewardItemRows = rewards.Select((_, i) => { var item = new GameObject("rewardItem" + i, typeof(TutorialRewardItem)); item.transform.SetParent(transform, false); return item.GetComponent<TutorialRewardItem>(); }).ToArray();
			// Starts at the row count and drops once per sprite callback; with three rows it goes
			// 3, 2, 1, 0, and zero means every item is initialized.
			var cnt = rewardItemRows.Length;
			for ( var i = 0; i < cnt; i++ )
			{
				var item   = rewardItemRows[i];
				var reward = rewards[i];
				SingletonMonoBehaviour<CardManager>.Instance.GetCardResourceData(rewards[i].CardId, CardResourceType.Default, false, 
					(res) =>
					{
						item.Init(reward, res.SpriteS, res.SpriteL, selected);
						cnt--;
					}
				);
			}

			// Checks cnt every frame and sets IsReady once, at zero; the watch lives as long as
			// this object.
			this.ObserveEveryValueChanged(_ => cnt)
				.Where(_ => cnt == 0)
				.Take(1)
				.Subscribe((_) => IsReady = true)
				.AddTo(gameObject);
		}
	}
}

/*
 * Confirms a star purchase. Initialize shows the item, its cost, the player's current star total
 * and the total after paying, and signals once the item icon has been built. OnStart wires the
 * buttons so that purchase closes the popup with result 1 and cancel closes it with 0, each after
 * the close animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.LocalizeText;
using ValdeNor.User;
using VELBEVEX.Network;
using ValdeNor.Item;

namespace ValdeNor.UI
{
	public class PurchaseCheckPopup : PopupBase
	{
		[SerializeField] private Button purchaseButton = null;
		[SerializeField] private Button cancelButton = null;
		[SerializeField] private Text costText = null;
		[SerializeField] private Text beforeCountText = null;
		[SerializeField] private Text afterCountText = null;
		[SerializeField] private Text itemNameText = null;
		[SerializeField] private Transform itemIconParent = null;
		[SerializeField] private Text itemCountText = null;

		private void ClosePopup(int num)
		{
			popAnim.Close().Subscribe(_ =>
			{
				bgp.OnNext(num);
				bgp.OnCompleted();
			}).AddTo(this);
		}

		public IObservable< Unit> Initialize(string itemName, int cost, int itemId, int itemType, int productCount)
		{
			// ReplaySubject lets a caller that subscribes after the icon has finished still get
			// the signal.
			var subject = new ReplaySubject<Unit>();

			// Balance shown after buying; for example, 500 stars and a cost of 120 give 380. A
			// cost above the total shows a negative number.
			int FutureCost = UserMaster.UserData.StarSum - cost;
			itemNameText.text = itemName;
			costText.text = cost.ToString();
			beforeCountText.text = UserMaster.UserData.StarSum.ToString();
			afterCountText.text = FutureCost.ToString();
			itemCountText.text = productCount.ToString();

			ItemManager.Instance.CreateItemImage(itemId, itemIconParent, ItemManager.Instance.GetIconSize(ItemIconSize.Medium), (ItemType)itemType, () =>
			{
				subject.OnNext(Unit.Default);
				subject.OnCompleted();
			});

			return subject.AsObservable();
		}

		public override IObservable<int> OnStart()
		{
			var result = base.OnStart();

			//ボタンアクション
			purchaseButton.OnClickAsObservable().Subscribe(_ =>
			{
				//購入
				ClosePopup(1);
			}).AddTo(this);
			cancelButton.OnClickAsObservable().Subscribe(_ =>
			{
				//キャンセル
				ClosePopup(0);
			}).AddTo(this);

			return result;
		}
	}
}

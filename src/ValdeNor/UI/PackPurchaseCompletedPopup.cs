/*
 * Shows the result of buying a pack: the purchased item's name and icon, plus one cell for each
 * bonus item. Initialize fills the texts and loads the main icon first. Only inside that load
 * callback does it instantiate bonus cells from bonusBaseCell, and the returned observable fires
 * after every cell has reported finishing. OnStart wires both buttons to close the popup, which
 * emits 1 through bgp after the close animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.Menu;
using ValdeNor.LocalizeText;
using VELBEVEX.Network;
using ValdeNor.Item;

namespace ValdeNor.UI
{
	public class PackPurchaseCompletedPopup : PopupBase
	{
		[SerializeField] private Button closeButton = null;
		[SerializeField] private Button okButton = null;
		[SerializeField] private Text itemNameText = null;
		[SerializeField] private Text packNameText = null;
		[SerializeField] private Transform itemIconParent = null;
		[SerializeField] private GameObject bonusBaseCell = null;
		[SerializeField] private Transform bonusParent = null;
		
		private Vector2 iconSize = new Vector2(65, 65);

		private void ClosePopup()
		{
			popAnim.Close().Subscribe(_ =>
			{
				bgp.OnNext(1);
				bgp.OnCompleted();
			}).AddTo(this);
		}

		public IObservable<Unit> Initialize(string name, int itemId, ShopItemExchange.ResponseBody.BasicData.PackInfoData[] data, Shop shop)
		{ 
			// ReplaySubject keeps the signal, so a caller that subscribes after all cells have
			// finished still receives it.
			var subject = new ReplaySubject<Unit>();

			itemNameText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.PurchaseCompleted), name);
			packNameText.text = name;
			// Shared by every cell callback; the subject fires when this reaches data.Length. With
			// an empty data array no callback runs and nothing is emitted.
			int endCount = 0;
			ItemManager.Instance.CreateItemImage(itemId, itemIconParent, iconSize, ItemType.None, () =>
			{
				for (int i = 0; i < data.Length; ++i)
				{
					var baseObj = GameObject.Instantiate(bonusBaseCell);
					baseObj.transform.SetParent(bonusParent, false);
					var cell = baseObj.GetComponent<ShopBonusCell>();
					cell.Initialize(shop, data[i].ItemName, data[i].ItemCount, data[i].ItemId, () =>
					{
						endCount++;
						if (endCount == data.Length)
						{
							subject.OnNext(Unit.Default);
							subject.OnCompleted();
						}
					});
				}
			});

			return subject.AsObservable();
		}

		public override IObservable<int> OnStart()
		{
			var result = base.OnStart();

			//ボタンアクション
			okButton.OnClickAsObservable().Subscribe(_ =>
			{
				ClosePopup();
			}).AddTo(this);
			closeButton.OnClickAsObservable().Subscribe(_ =>
			{
				ClosePopup();
			}).AddTo(this);

			return result;
		}
	}
}

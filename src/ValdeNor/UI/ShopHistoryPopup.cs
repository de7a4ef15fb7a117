/*
 * Popup listing the purchase history grouped by year and month. Start requests the history and
 * appends one PurchaseTimeData per year-month in response order. arrayIndex picks which group the
 * infinite scroll shows, and SetCells sizes the scroll to that group and registers SetHistoryItem
 * to fill each visible row. Closing waits for the close animation, then sends 1 and completes the
 * result stream.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using VELBEVEX.Network;
using ValdeNor.LocalizeText;
using ValdeNor.User;
using System.Collections.Generic;
using System.Linq;

namespace ValdeNor.UI
{
	public class ShopHistoryPopup : PopupBase
	{
		[SerializeField]
		private Button closeButton = default;
		[SerializeField]
		private InfiniteScroll infiniteScroll = default;
		[SerializeField]
		private Transform tabGroup = default;
		[SerializeField]
		private GameObject tabObject = default;

		/// <summary>
		/// Index into purchaseTimeList of the month group being shown; every cell callback reads
		/// it.
		/// </summary>
		private int arrayIndex = 0;
		/// <summary>それぞれの月までのデータを分ける為のリスト</summary>
		private List<PurchaseTimeData> purchaseTimeList = new List<PurchaseTimeData>();

		private void Start()
		{
			var shopHistorylist = new ShopHistoryList();
			shopHistorylist.OnRequestAsObservable().Subscribe(nwData => 
			{
				// Groups are appended without clearing, so the list holds every month from the
				// response, in its order.
				for(int i = 0; i < nwData.ResponseData.YearMonthList.Length; i++)
				{
					purchaseTimeList.Add(new PurchaseTimeData(nwData.ResponseData.YearMonthList[i].YearMonth, nwData.ResponseData.YearMonthList[i].HistoryList));
				}
			}, () => 
			{
			}).AddTo(this);
		}

		protected override void InitializeUI()
		{
			closeButton.onClick.AsObservable().SelectMany(_ => popAnim.Close()).Subscribe(__ =>
			{
				bgp.OnNext(1);
				bgp.OnCompleted();
			}).AddTo(this);
		}

		private void SetCells()
		{
			infiniteScroll.SetScrollRange(purchaseTimeList[arrayIndex].historyArray.Length);
			infiniteScroll.Initialize(SetHistoryItem, purchaseTimeList[arrayIndex].historyArray.Length);
		}

		/// <summary>
		/// 購入履歴の各セルのデータをセットする
		/// </summary>
		/// <param name="trans">購入履歴のセルのトランスフォーム</param>
		/// <param name="index">インデックス</param>
		private void SetHistoryItem(Transform trans, int index)
		{
			// Indexes outside the current group hide the reused row, so a group of 4 entries shows
			// rows 0 to 3 and hides any others.
			if(index < 0 || index >= purchaseTimeList[arrayIndex].historyArray.Length)
			{
				trans.gameObject.SetActive(false);
				return;
			}

			trans.gameObject.SetActive(true);

			var content = trans.GetComponent<ShopHistoryCell>();

			if(purchaseTimeList[arrayIndex].historyArray.Length > 0)
			{
				content.Initialize(purchaseTimeList[arrayIndex].historyArray[index].AcquiredDate, purchaseTimeList[arrayIndex].historyArray[index].AcquiredType, purchaseTimeList[arrayIndex].historyArray[index].FreeStarCount, purchaseTimeList[arrayIndex].historyArray[index].PaidStarCount);
			}
		}

		/// <summary>
		/// 表示する年月のインデックスを設定する
		/// </summary>
		/// <param name="index">年月へのインデックス</param>
		/// <returns>設定したインデックス</returns>
		public int SetTabsIndex(int index)
		{
			// Only stores the index; the cells show the new month only once SetCells runs again.
			return arrayIndex = index;
		}

		/// <summary>
		/// 同じ年月の購入履歴が入っているデータのクラス
		/// </summary>
		public class PurchaseTimeData
		{
			public ShopHistoryList.ResponseBody.BasicData.YearMonthData.HistoryData[] historyArray;
			public string PurchaseTime { get; private set; }

			public PurchaseTimeData(string purchaseTime, ShopHistoryList.ResponseBody.BasicData.YearMonthData.HistoryData[] array)
			{
				// The entries are copied into an array owned by this object, so its length matches
				// the response array.
				this.historyArray = new ShopHistoryList.ResponseBody.BasicData.YearMonthData.HistoryData[array.Length];
				PurchaseTime = purchaseTime;
				array.CopyTo(this.historyArray, 0);
			}
		}
	}
}

/*
 * Shows an event's point-reward list in an infinite scroll and reports when the first visible
 * cells have loaded. The first Initialize call stores the parent popup and requests the reward
 * list for its EventId. When that request completes, SetRewardData builds the rows, sizes the
 * scroll and registers SetRewardItem as the cell filler. Each early cell reports back; when the
 * count reaches maxCellNumber, isLoadedItemIcon flips, and the watcher in Initialize turns that
 * into one emission and completion.
 */
namespace ValdeNor.UI
{
	using Game.Require;
	using VELBEVEX.Network;
	using ValdeNor.Common;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using UniRx.Triggers;
	using System;

	public class EventPointRewardCheck : MonoBehaviour
	{
		#region SerializeField

		/// <summary>
		/// スクロール
		/// </summary>
		[SerializeField]
		InfiniteScrollCustom infiniteScrollCustom = null;
		/// <summary>
		/// ポイント
		/// </summary>
		[SerializeField]
		Text pointText = null;
		/// <summary>
		/// RT
		/// </summary>
		[SerializeField]
		RectTransform baseRT;
		/// <summary>
		/// セルRT
		/// </summary>
		[SerializeField]
		RectTransform cellRT;


		#endregion

		#region PointRewardData

		/// <summary>
		/// One reward tier, with each network reward converted to a RewardData; datas must not be
		/// null.
		/// </summary>
		public class PointRewardData
		{
			public PointRewardData(int point, bool isReceived, VELBEVEX.Network.Common.RewardData[] datas)
			{
				RequiredPoint = point;
				IsReceivedReward = isReceived;
				RewardDatas = new RewardData[datas.Length];
				for (int i = 0; i < datas.Length; i++)
				{
					RewardDatas[i] = new RewardData(datas[i]);
				}
			}

			public int RequiredPoint { get; private set; }
			public bool IsReceivedReward { get; private set; }
			public RewardData[] RewardDatas { get; private set; }
		}
		#endregion

		/// <summary>
		/// 報酬データ
		/// </summary>
		PointRewardData[] pointRewardArray;
		/// <summary>
		/// ネットワーク通信データ
		/// </summary>
		VELBEVEX.Network.EventPointRewardList.ResponseBody.BasicData data;
		/// <summary>
		/// 全てのアイテムのアイコン読み込み完了
		/// </summary>
		bool isLoadedItemIcon = false;
		/// <summary>
		/// 終了カウント
		/// </summary>
		private int endCount = 0;
		/// <summary>
		/// 最大セル表示数
		/// </summary>
		private int maxCellNumber = 0;
		/// <summary>
		/// 親ポップアップ
		/// </summary>
		private EventConfirmationPopup popup = null;

		/// <summary>
		/// セルの表示更新UI
		/// </summary>
		/// <param name="trans">位置</param>
		/// <param name="index">インデックス番号</param>
		private void SetRewardItem(Transform trans, int index)
		{
			// Out-of-range indices hide the cell instead of filling it.
			if (index < 0 || index >= pointRewardArray.Length)
			{
				trans.gameObject.SetActive(false);
			}
			else
			{
				trans.gameObject.SetActive(true);
				EventRewardBase cell = trans.GetComponent<EventRewardBase>();
				if (pointRewardArray.Length > 0)
				{
					if (isLoadedItemIcon == false)
					{
						// Until the flag is set, each fill passes a callback that counts a
						// finished cell; once endCount equals maxCellNumber, loading counts as
						// done. Later fills pass no callback.
						cell.Initialize(this.popup, pointRewardArray[index], baseRT, cellRT, () =>
						{
							this.endCount++;
							if (maxCellNumber == endCount)
							{
								isLoadedItemIcon = true;
							}
						});
					}
					else
					{
						cell.Initialize(this.popup, pointRewardArray[index], baseRT, cellRT, null);
					}
				}
			}
		}

		/// <summary>
		/// 報酬データ設定
		/// </summary>
		/// <param name="data">ネットワークデータ</param>
		private void SetRewardData(VELBEVEX.Network.EventPointRewardList.ResponseBody.BasicData data)
		{

			// Reads the field, which SetNetworkData has set to the same response that is passed
			// in.
			this.pointText.text = this.data.EventPoint.ToString();
			this.endCount = 0;
			var height = 0f;
			var num = data.PointRewardList.Length;
			pointRewardArray = new PointRewardData[num];
			for (int i = 0; i < num; i++)
			{
				pointRewardArray[i] = new PointRewardData(data.PointRewardList[i].RequiredPoint,
														 data.PointRewardList[i].IsReceivedReward,
														 data.PointRewardList[i].RewardList);

				//ご褒美獲得パネルの高さを足す
				height += baseRT.sizeDelta.y;
				//報酬数だけセルの大きさを足す
				height += cellRT.sizeDelta.y * data.PointRewardList[i].RewardList.Length;
				//最後でない場合
				if (i != num - 1)
				{
					// Spacing is added only between rows. With base 100, cell 80 and spacing 10,
					// two rows of 2 and 1 rewards give 260 + 10 + 180 = 450.
					height += this.infiniteScrollCustom.cellSpacing;
				}
			}

			// Only as many completions as cells that can exist are awaited, e.g. 3 rows with 6
			// instantiated cells waits for 3. With no rows this is 0, no callback runs and the
			// flag stays false.
			maxCellNumber = pointRewardArray.Length > this.infiniteScrollCustom.instantateItemCount ? this.infiniteScrollCustom.instantateItemCount : pointRewardArray.Length;
			this.infiniteScrollCustom.SetScrollRange(height);
			this.infiniteScrollCustom.Initialize(this.SetRewardItem, pointRewardArray.Length);
		}

		/// <summary>
		/// ネットワークデータ
		/// </summary>
		private void SetNetworkData()
		{
			VELBEVEX.Network.EventPointRewardList pointReward = new VELBEVEX.Network.EventPointRewardList(this.popup.EventId);
			pointReward.OnRequestAsObservable<VELBEVEX.Network.EventPointRewardList>().Subscribe(nwData =>
			{
				this.data = nwData.ResponseData;
			}, () =>
			{
				// Rows are built only when the request completes, from the response that the
				// onNext handler stored.
				this.SetRewardData(data);
			}).AddTo(this);
		}


		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="popup">ポップアップ</param>
		public IObservable<Unit> Initialize(EventConfirmationPopup popup, int eventPoint)
		{
			// A ReplaySubject lets a subscriber that attaches after completion still receive the
			// value.
			var ss = new ReplaySubject<Unit>();
			// Only the first call stores the popup and fetches; later calls report ready at once
			// without refetching.
			if (this.popup == null)
			{
				this.popup = popup;
				this.SetNetworkData();
				var disposable = this.ObserveEveryValueChanged(_ => isLoadedItemIcon)
										   .Where(_flag => _flag)
										   .Subscribe(_ =>
										   {
											   ss.OnNext(Unit.Default);
											   ss.OnCompleted();
										   })
										   .AddTo(this);
			}
			else
			{
				ss.OnNext(Unit.Default);
				ss.OnCompleted();
			}
			return ss.AsObservable();
		}
	}
}

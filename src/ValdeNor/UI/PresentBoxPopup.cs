/*
 * Drives a popup with two tabs: presents waiting to be claimed, and a history of received ones.
 * Init starts the present request and reports once the icons of the first visible cells have
 * loaded. The response fills presentArray, which is copied into presentDataList and
 * sortedDataList, and sortedDataList feeds the recycled cells of infiniteScrollPresent. The
 * history tab requests its own list each time it is shown. Receive-all sends the IDs in
 * sortedDataList, removes the received entries from both lists, then shows warnings and rewards
 * and redraws, with a block image covering the screen meanwhile.
 */
namespace ValdeNor.UI {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Game.Require;
	using VELBEVEX.Network;
	using LocalizeText;
	using ValdeNor.User;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;
	/// <summary> プレゼントBOX画面のクラス</summary>
	public class PresentBoxPopup: PopupBase {
		#region 定数
		/// <summary>個数テキストのフォーマット</summary>
		const string countNumText = "{0} / 300";
		/// <summary>ソートタイプ モノの個数</summary>
		const int sortTypeTotal = 7;
		#endregion
		/// <summary>絞込みの種類（種類トグルの番号、0は「全て」）</summary>
		public enum PresentType
		{
			/// <summary>
			/// Seven values, the same count as sortTypeTotal, so typeToggleFlags holds one flag per
			/// value in this order.
			/// </summary>
			All,
			Star,
			Card,
			Training,
			Chemical,
			Item,
			Etc
		}
		#region SerializeField & HideInInspector
		/// <summary>戻るボタン</summary>
		[SerializeField] Button backButton;
		/// <summary>全て受け取るボタン</summary>
		[SerializeField] Button allReceiveButton;
		/// <summary>並び順ボタン</summary>
		[SerializeField] Button orderListButton = default;
		/// <summary>並び順ボタン</summary>
		[SerializeField] Button orderHistoryButton = default;
		/// <summary>絞込みボタン</summary>
		[SerializeField] Button sortButton;
		/// <summary>プレゼントリストタブ</summary>
		[SerializeField] Toggle toggleList;
		/// <summary>受取履歴タブ</summary>
		[SerializeField] Toggle toggleHistory;
		/// <summary>プレゼントボックスObj</summary>
		[SerializeField] GameObject presentBoxObj = default;
		/// <summary>受取履歴Obj</summary>
		[SerializeField] GameObject receiptHistoryObj = default;
		/// <summary>プレゼントリストObj</summary>
		[SerializeField] GameObject scrollPresent = default;
		/// <summary>受取履歴リストObj</summary>
		[SerializeField] GameObject scrollHistory = default;
		/// <summary>プレゼントソートポップアッププレハブ</summary>
		[SerializeField] PresentSortPopup presentSortPopupPrefab;
		/// <summary>タイトルテキスト</summary>
		[SerializeField] Text titleText;
		/// <summary>プレゼント個数テキスト</summary>
		[SerializeField] Text countText;
		/// <summary>プレゼント無しテキスト</summary>
		[SerializeField] Text nothingText;
		/// <summary>プレゼントリスト順テキスト</summary>
		[SerializeField] Text orderTextPresent;
		/// <summary>受取履歴リスト順テキスト</summary>
		[SerializeField] Text orderTextHistory;
		/// <summary>プレゼントスクロールビュー</summary>
		[SerializeField] public InfiniteScroll infiniteScrollPresent;
		/// <summary>履歴スクロールビュー</summary>
		[SerializeField] InfiniteScroll infiniteScrollHistory;
		/// <summary>ブロック画面</summary>
		[SerializeField] GameObject blockImageObj = default;
		/// <summary>限界突破アニメ</summary>
		[SerializeField] LimitBoostAnim limitBoostAnim;
		#endregion
		#region フィールド
		/// <summary>プレゼントリストデータ</summary>
		PresentData[] presentArray;
		/// <summary>受取履歴リストデータ</summary>
		HistoryData[] historyArray;
		/// <summary>プレゼントリスト取得 昇順降順フラグ</summary>
		bool isReversePresent = false;
		/// <summary>受取履歴リスト取得 昇順降順フラグ</summary>
		bool isReverseHistory = false;
		/// <summary>プレゼントリストアイコンの読み込み終了したかどうか</summary>
		bool isLoadedPrensetIcon = false;
		/// <summary>受取履歴リストアイコンの読み込み終了したかどうか</summary>
		bool isLoadedHistoryIcon = false;
		/// <summary>イメージの読み込みを終了したカウント</summary>
		int endCount = 0;
		/// <summary>セットする最大数</summary>
		int maxCellNumber = 0;
		#endregion
		#region プロパティ
		/// <summary>
		/// Gives other objects read access to the serialized animation component.
		/// </summary>
		public LimitBoostAnim LimitBoostAnim => limitBoostAnim;
		/// <summary>プレゼントで表示しているデータリスト</summary>
		public List<PresentData> presentDataList = new List<PresentData>();
		/// <summary>プレゼントでソートしているデータリスト</summary>
		public List<PresentData> sortedDataList = new List<PresentData>();
		/// <summary>受取履歴で表示しているデータリスト</summary>
		public List<HistoryData> historyDataList = new List<HistoryData>();
		/// <summary>キーにIDの組、バリューにイメージが入っている辞書</summary>
		public Dictionary<KeyValuePair<int, int>, Sprite> iconDictionary = new Dictionary<KeyValuePair<int, int>, Sprite>();
		/// <summary> 期限ソートトグル番号 </summary>
		[HideInInspector] public int deadlineToggleNum;
		/// <summary> 種類ソートトグルフラグ </summary>
		[HideInInspector] public bool[] typeToggleFlags;
		#endregion
		/// <summary>
		/// Replaces presentArray with the server's list and rebuilds the cells. On completion it
		/// refreshes the count text, so with 12 presents the label reads "12 / 300".
		/// </summary>
		public void SetPresentData()
		{
			HomePresentList homePresentList = new HomePresentList();
			homePresentList.OnRequestAsObservable<HomePresentList>().Subscribe<HomePresentList>(delegate(HomePresentList nwData)
			{
				// The array is rebuilt from scratch, so presents missing from the new response
				// disappear from the screen.
				this.presentArray = new PresentData[nwData.ResponseData.PresentList.Length];
				for (int i = 0; i < nwData.ResponseData.PresentList.Length; i++)
				{
					this.presentArray[i] = new PresentData(nwData.ResponseData.PresentList[i].PresentId, nwData.ResponseData.PresentList[i].ItemName,
						nwData.ResponseData.PresentList[i].ItemDescription, nwData.ResponseData.PresentList[i].ItemCount, nwData.ResponseData.PresentList[i].ItemType,
						nwData.ResponseData.PresentList[i].ItemId, nwData.ResponseData.PresentList[i].ReceiptDeadline);
				}
				// Cells are set up inside OnNext, before the completion handler updates the count
				// and the empty-list text.
				this.SetPresentCells();
			}, delegate(Exception ex)
			{
				// Setting the flag on failure lets the observer in Init emit and complete, so its
				// caller does not wait forever.
				this.isLoadedPrensetIcon = true;
			}, delegate()
			{
				this.ChangeTabCount(this.toggleList.isOn);
				this.SetPresentCountText();
			}).AddTo<IDisposable>(this);
		}
		/// <summary>
		/// Copies the array into presentDataList and, item by item, into sortedDataList, so
		/// filtering and reversing sortedDataList leave presentDataList intact.
		/// </summary>
		private void SetPresentCells()
		{
			this.presentDataList.Clear();
			this.sortedDataList.Clear();
			this.presentDataList = this.presentArray.ToList<PresentData>();
			for (int i = 0; i < this.presentDataList.Count; i++)
			{
				this.sortedDataList.Add(this.presentDataList[i]);
			}
			// This is how many cell callbacks must arrive before icons count as loaded: the
			// smaller of the list size and the pooled cell count, so 25 presents with 10 pooled
			// cells gives 10.
			this.maxCellNumber = ((this.sortedDataList.Count > this.infiniteScrollPresent.instantateItemCount) ? this.infiniteScrollPresent.instantateItemCount : this.sortedDataList.Count);
			this.infiniteScrollPresent.SetScrollRange(this.sortedDataList.Count);
			this.infiniteScrollPresent.Initialize(new Action<Transform, int>(this.SetPresentItem), this.sortedDataList.Count);
			// With no presents no cell callback will ever fire, so the loaded flag is set here
			// instead.
			if (!this.isLoadedPrensetIcon && this.maxCellNumber <= 0)
			{
				this.ChangeTabCount(this.toggleList.isOn);
				this.isLoadedPrensetIcon = true;
			}
		}
		/// <summary>
		/// Called by the infinite scroll for each pooled cell. Indexes outside sortedDataList hide
		/// the cell instead of filling it.
		/// </summary>
		private void SetPresentItem(Transform trans, int index)
		{
			if (index < 0 || index >= this.sortedDataList.Count)
			{
				trans.gameObject.SetActive(false);
				return;
			}
			trans.gameObject.SetActive(true);
			PresentCell component = trans.GetComponent<PresentCell>();
			if (this.sortedDataList.Count > 0)
			{
				// Only during the first load does a cell get a callback. Each one raises endCount,
				// and the flag is set when endCount equals maxCellNumber exactly.
				if (!this.isLoadedPrensetIcon)
				{
					component.Initialize(this, this.sortedDataList[index], delegate()
					{
						this.endCount++;
						if (this.maxCellNumber == this.endCount)
						{
							this.isLoadedPrensetIcon = true;
						}
					});
					return;
				}
				component.Initialize(this, this.sortedDataList[index], null);
			}
		}
		/// <summary>
		/// Errors are swallowed; under Rx rules the completion handler then does not run, so the
		/// history list keeps its previous contents.
		/// </summary>
		private void SetHistoryData()
		{
			HomeHistoryList homeHistoryList = new HomeHistoryList();
			homeHistoryList.OnRequestAsObservable<HomeHistoryList>().Subscribe<HomeHistoryList>(delegate(HomeHistoryList nwData)
			{
				this.historyArray = new HistoryData[nwData.ResponseData.HistoryList.Length];
				for (int i = 0; i < nwData.ResponseData.HistoryList.Length; i++)
				{
					this.historyArray[i] = new HistoryData(nwData.ResponseData.HistoryList[i].PresentId, nwData.ResponseData.HistoryList[i].ItemName,
						nwData.ResponseData.HistoryList[i].ItemDescription, nwData.ResponseData.HistoryList[i].ItemCount, nwData.ResponseData.HistoryList[i].ItemType,
						nwData.ResponseData.HistoryList[i].ItemId, nwData.ResponseData.HistoryList[i].ReceiptDate);
				}
			}, delegate(Exception ex)
			{
				return;
			}, delegate()
			{
				this.SetHistoryCells();
				this.ChangeTabCount(this.toggleList.isOn);
			}).AddTo<IDisposable>(this);
		}
		/// <summary>
		/// Works like SetPresentCells but has no second, filtered list. It shares endCount and
		/// maxCellNumber with the present tab.
		/// </summary>
		private void SetHistoryCells()
		{
			this.historyDataList.Clear();
			this.historyDataList = this.historyArray.ToList<HistoryData>();
			this.maxCellNumber = ((this.historyDataList.Count > this.infiniteScrollHistory.instantateItemCount) ? this.infiniteScrollHistory.instantateItemCount : this.historyDataList.Count);
			this.infiniteScrollHistory.SetScrollRange(this.historyDataList.Count);
			this.infiniteScrollHistory.Initialize(new Action<Transform, int>(this.SetHistoryItem), this.historyDataList.Count);
			if (!this.isLoadedHistoryIcon && this.maxCellNumber <= 0)
			{
				this.isLoadedHistoryIcon = true;
			}
		}
		/// <summary>
		/// Same pattern as SetPresentItem: out-of-range indexes hide the cell, and a load callback
		/// is passed only until isLoadedHistoryIcon is set.
		/// </summary>
		private void SetHistoryItem(Transform trans, int index)
		{
			if (index < 0 || index >= this.historyDataList.Count)
			{
				trans.gameObject.SetActive(false);
				return;
			}
			trans.gameObject.SetActive(true);
			HistoryCell component = trans.GetComponent<HistoryCell>();
			if (!this.isLoadedHistoryIcon)
			{
				component.Initialize(this.historyDataList[index].PresentId, this.historyDataList[index].ItemName,
					this.historyDataList[index].Description, this.historyDataList[index].ItemCount,
					this.historyDataList[index].ReceiptDate, this.historyDataList[index].ItemId,
					this.historyDataList[index].ItemType, this, delegate()
					{
						this.endCount++;
						if (this.maxCellNumber == this.endCount)
						{
							this.isLoadedHistoryIcon = true;
						}
					});
				return;
			}
			component.Initialize(this.historyDataList[index].PresentId, this.historyDataList[index].ItemName,
				this.historyDataList[index].Description, this.historyDataList[index].ItemCount,
				this.historyDataList[index].ReceiptDate, this.historyDataList[index].ItemId,
				this.historyDataList[index].ItemType, this, null);
		}
		/// <summary>
		/// A flag of true means the list tab. Nothing changes until the first present response has
		/// arrived. Only the list tab changes whether receive-all can be pressed.
		/// </summary>
		private void ChangeTabCount(bool flag)
		{
			if (this.presentArray == null)
			{
				return;
			}
			// This counts presentDataList, the unfiltered list, whereas SetPresentCountText counts
			// sortedDataList.
			int num = (flag ? this.presentDataList.Count : this.historyDataList.Count);
			this.countText.text = string.Format(PresentBoxPopup.countNumText, num);
			bool flag2 = false;
			if (flag)
			{
				flag2 = (this.presentDataList.Count == 0);
				this.allReceiveButton.interactable = (this.presentDataList.Count != 0);
			}
			else
			{
				flag2 = (this.historyDataList.Count == 0);
			}
			this.nothingText.gameObject.SetActive(flag2);
		}
		/// <summary>
		/// Shows the count of presents left after filtering, and the empty text when there are
		/// none.
		/// </summary>
		public void SetPresentCountText()
		{
			this.countText.text = string.Format(PresentBoxPopup.countNumText, this.sortedDataList.Count);
			bool active = true;
			bool interactable = true;
			active = (this.sortedDataList.Count == 0);
			// All returns true on an empty sequence, so an empty list also disables the button.
			// Otherwise it stays enabled while at least one item has a type other than 10.
			if (this.sortedDataList.All((PresentData x) => x.ItemType == 10))
			{
				interactable = false;
			}
			this.nothingText.gameObject.SetActive(active);
			this.allReceiveButton.interactable = interactable;
		}
		/// <summary>
		/// Sends only the IDs in sortedDataList, so receive-all claims exactly what the current
		/// filter shows. Results are gathered in the two local lists and handed to DisplayDialog on
		/// completion.
		/// </summary>
		private void CollectiveReceipt()
		{
			List<RewardData> successList = new List<RewardData>();
			List<int> failedPossessionList = new List<int>();
			int[] array = (from cell in this.sortedDataList
							select cell.PresentId).ToArray();
			HomePresentGetAll homePresentGetAll = new HomePresentGetAll(array);
			homePresentGetAll.OnRequestAsObservable<HomePresentGetAll>().Subscribe<HomePresentGetAll>(delegate(HomePresentGetAll nwData)
			{
				// If any present comes back with message type 2, a warning is shown and the whole
				// list is fetched again once it closes, without applying any per-item results.
				if (nwData.ResponseData.PresentList.Any((HomePresentGetAll.ResponseBody.BasicData.PresentData x) => x.ReceiveMessageType == 2))
				{
					DontDestroy<PopupManager>.Instance.CreateDefaultDialog().OpenYes(LocalizeTextManager.GetText(TextType.PresentBox.WarningTitle), LocalizeTextManager.GetText(TextType.PresentBox.NetworkError), LocalizeTextManager.GetText(TextType.Common.OK), true).Subscribe(delegate(int __)
					{
					}, delegate()
					{
						this.SetPresentData();
						this.HideBlockImage();
					}).AddTo<IDisposable>(this);
					return;
				}
				for (int j = 0; j < nwData.ResponseData.PresentList.Length; j++)
				{
					// Type 0 becomes a reward entry and is removed from both lists. Type 1 is
					// counted for the warning. Other types are ignored.
					if (nwData.ResponseData.PresentList[j].ReceiveMessageType == 0)
					{
						RewardData rewardData = new RewardData(nwData.ResponseData.PresentList[j].PresentInfo);
						successList.Add(rewardData);
						// First throws if the returned ID is not in sortedDataList, so the
						// response must only hold IDs that were sent.
						PresentData presentData = this.sortedDataList.First((PresentData x) => x.PresentId == nwData.ResponseData.PresentList[j].PresentId);
						this.sortedDataList.Remove(presentData);
						this.presentDataList.Remove(presentData);
						// For type 98 the item count is added to the local free-star value
						// straight away, e.g. 100 stars plus a present of 50 gives 150.
						if (presentData.ItemType == 98)
						{
							UserMaster.UserData.SetFreeStar(UserMaster.UserData.FreeStarValue + presentData.ItemCount);
						}
					}
					else if (nwData.ResponseData.PresentList[j].ReceiveMessageType == 1)
					{
						failedPossessionList.Add(nwData.ResponseData.PresentList[j].PresentId);
					}
				}
			}, delegate(Exception ex)
			{
				this.HideBlockImage();
			}, delegate()
			{
				// This runs on completion even when the request failed, so the lists are rebuilt
				// and the blocker is hidden either way. If the onError path is taken instead, the
				// completion callback never fires and the blocker is hidden in onError instead.
				base.StartCoroutine(this.DisplayDialog(failedPossessionList.Count, successList));
			}).AddTo<IDisposable>(this);
		}
		/// <summary>
		/// As a coroutine it waits for the warning dialog to close before opening the reward popup.
		/// It then redraws the scroll from the reduced sortedDataList and hides the block image.
		/// </summary>
		private IEnumerator DisplayDialog(int possessionCount, List<RewardData> successList)
		{
			if (possessionCount > 0)
			{
				// The count of failed presents fills the localized format string, for example 3
				// presents that could not be received.
				string text = string.Format(LocalizeTextManager.GetText(TextType.PresentBox.AllReceiveItemLimit), possessionCount);
				yield return DontDestroy<PopupManager>.Instance.CreateDefaultDialog().OpenYes(LocalizeTextManager.GetText(TextType.PresentBox.WarningTitle), text, LocalizeTextManager.GetText(TextType.Common.OK), true).ToYieldInstruction<int>().AddTo<ObservableYieldInstruction<int>>(this);
			}
			if (successList.Count > 0)
			{
				DontDestroy<PopupManager>.Instance.OpenRewardPopup(successList.ToArray(), LocalizeTextManager.GetText(TextType.Reward.GetTextPresent), null);
			}
			this.infiniteScrollPresent.SetScrollRange(this.sortedDataList.Count);
			this.infiniteScrollPresent.Initialize(new Action<Transform, int>(this.SetPresentItem), this.sortedDataList.Count);
			this.SetPresentCountText();
			this.HideBlockImage();
			yield break;
		}
		/// <summary>
		/// The scene joined these to their handlers: close, receive all, the list and history tabs
		/// (the list shown first), the order of each list, and the sort popup.
		/// </summary>
		protected override void InitializeUI()
		{
			// Closing plays the close animation first and only then completes the background
			// stream.
			this.backButton.OnClickAsObservable().Subscribe(_ => this.popAnim.Close().Subscribe(__ => this.bgp.OnCompleted()).AddTo(this)).AddTo(this);
			// The block image goes up before the request, so input is blocked until DisplayDialog
			// or the error handler hides it.
			this.allReceiveButton.OnClickAsObservable().Subscribe(_ => { this.ShowBlockImage(); this.CollectiveReceipt(); }).AddTo(this);
			// Setting this before subscribing means the assignment itself does not reach ShowTab.
			// UniRx's toggle stream then emits the current value on subscribe, so ShowTab(true)
			// runs once right away.
			this.toggleList.isOn = true;
			this.toggleList.OnValueChangedAsObservable().Subscribe(this.ShowTab).AddTo(this);
			// The two toggles keep each other opposite. Unity's Toggle ignores a set to its
			// current value, so the exchange stops after one round.
			this.toggleHistory.OnValueChangedAsObservable().Subscribe(isHistory => this.toggleList.isOn = !isHistory).AddTo(this);
			this.orderListButton.OnClickAsObservable().Subscribe(_ =>
			{
				this.isReversePresent = !this.isReversePresent;
				// Reverses in place and rebuilds the cells. SetScrollRange is skipped because the
				// count does not change.
				this.sortedDataList.Reverse();
				this.infiniteScrollPresent.Initialize(this.SetPresentItem, this.sortedDataList.Count);
			}).AddTo(this);
			this.orderHistoryButton.OnClickAsObservable().Subscribe(_ =>
			{
				this.isReverseHistory = !this.isReverseHistory;
				this.historyDataList.Reverse();
				this.infiniteScrollHistory.Initialize(this.SetHistoryItem, this.historyDataList.Count);
			}).AddTo(this);
			this.sortButton.OnClickAsObservable().Subscribe(_ => this.OpenSortPopup()).AddTo(this);
			this.AddInputEvent();
		}

		/// <summary>Shows the present list or the receipt history (loaded from the server).</summary>
		private void ShowTab(bool isList)
		{
			this.toggleHistory.isOn = !isList;
			this.presentBoxObj.SetActive(isList);
			this.scrollPresent.SetActive(isList);
			this.receiptHistoryObj.SetActive(!isList);
			this.scrollHistory.SetActive(!isList);
			if (isList) { this.SetPresentCountText(); } else { this.SetHistoryData(); }
		}

		/// <summary>Filters the list by deadline and type (all of them at first) and shows the result.</summary>
		private void OpenSortPopup()
		{
			// On the first open every type starts selected, one flag for each of the seven types.
			if (this.typeToggleFlags == null || this.typeToggleFlags.Length == 0) { this.typeToggleFlags = Enumerable.Repeat(true, sortTypeTotal).ToArray(); }
			var popupAnimator = DontDestroy<PopupManager>.Instance.CreateCustomDialog(this.presentSortPopupPrefab);
			((PresentSortPopup)popupAnimator.Popup).Initialize(this, this.deadlineToggleNum, this.typeToggleFlags).Open().Subscribe(_ =>
			{
				// Each value the sort popup emits redraws the list from sortedDataList. Completion
				// destroys the popup object.
				this.infiniteScrollPresent.SetScrollRange(this.sortedDataList.Count);
				this.infiniteScrollPresent.Initialize(this.SetPresentItem, this.sortedDataList.Count);
				this.SetPresentCountText();
			}, () => Destroy(popupAnimator.gameObject)).AddTo(this);
		}

		public void ShowBlockImage()
		{
			this.blockImageObj.SetActive(true);
		}
		public void HideBlockImage()
		{
			this.blockImageObj.SetActive(false);
		}
		/// <summary>
		/// Returns the name up to and including the first full-width closing bracket, so "［A］B"
		/// gives "［A］". It returns an empty string when the bracket is missing or is the first
		/// character.
		/// </summary>
		public string GetOnlyCardName(string name)
		{
			int num = name.IndexOf('］');
			if (num > 0)
			{
				return name.Substring(0, num + 1);
			}
			return string.Empty;
		}
		public IObservable<Unit> Init()
		{
			Subject<Unit> subject = new Subject<Unit>();
			// The returned observable emits once, and then completes, when the present icons for
			// the first visible cells have loaded, or when the present request fails. The
			// subscription is set up before the request so that a fast response is not missed.
			this.ObserveEveryValueChanged<PresentBoxPopup, bool>((PresentBoxPopup _) => this.isLoadedPrensetIcon, FrameCountType.Update).Where((bool _flag) => _flag).Subscribe(delegate(bool __)
			{
				subject.OnNext(Unit.Default);
				subject.OnCompleted();
			}).AddTo<IDisposable>(this);
			this.SetPresentData();
			return subject.AsObservable<Unit>();
		}
		/// <summary>
		/// One present as received from the list request. Values are fixed at construction.
		/// </summary>
		public class PresentData
		{
			/// <summary>プレゼントID</summary>
			public int PresentId { get; private set; }
			/// <summary>アイテム名</summary>
			public string ItemName { get; private set; }
			/// <summary>説明</summary>
			public string Description { get; private set; }
			/// <summary>個数</summary>
			public int ItemCount { get; private set; }
			/// <summary>種類</summary>
			public int ItemType { get; private set; }
			/// <summary>アイテムID</summary>
			public int ItemId { get; private set; }
			/// <summary>受取期限</summary>
			public int Deadline { get; private set; }

			public PresentData(int presentId, string name, string description, int count, int type, int itemId, int deadline)
			{
				this.PresentId = presentId;
				this.ItemName = name;
				this.Description = description;
				this.ItemCount = count;
				this.ItemType = type;
				this.ItemId = itemId;
				this.Deadline = deadline;
			}
		}
		/// <summary>
		/// One received present from the history request, with the same fields as PresentData
		/// except that it carries a receipt date string instead of a deadline.
		/// </summary>
		public class HistoryData
		{
			/// <summary>プレゼントID</summary>
			public int PresentId { get; private set; }
			/// <summary>アイテム名</summary>
			public string ItemName { get; private set; }
			/// <summary>説明</summary>
			public string Description { get; private set; }
			/// <summary>個数</summary>
			public int ItemCount { get; private set; }
			/// <summary>種類</summary>
			public int ItemType { get; private set; }
			/// <summary>アイテムID</summary>
			public int ItemId { get; private set; }
			/// <summary>受取日</summary>
			public string ReceiptDate { get; private set; }

			public HistoryData(int presentId, string name, string description, int count, int type, int itemId, string date)
			{
				this.PresentId = presentId;
				this.ItemName = name;
				this.Description = description;
				this.ItemCount = count;
				this.ItemType = type;
				this.ItemId = itemId;
				this.ReceiptDate = date;
			}
		}
	}
}

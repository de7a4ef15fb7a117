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
	using System.Collections.Generic;

	/// <summary>
	/// イベント確認ポップアップ
	/// </summary>
	public class EventConfirmationPopup : PopupBase
	{

		#region SerializeField

		/// <summary>
		/// ポイント報酬確認
		/// </summary>
		[SerializeField]
		EventPointRewardCheck eventpointReward = null;
		/// <summary>
		/// ポイント報酬チェック
		/// </summary>
		[SerializeField]
		Toggle pointRewardCheckToggle = null;
		/// <summary>
		/// ランキング報酬チェック
		/// </summary>
		[SerializeField]
		Toggle rankingRewardCheckToggle = null;
		/// <summary>
		/// ランキング確認
		/// </summary>
		[SerializeField]
		Toggle rankingConfirmationToggle = null;
		/// <summary>
		/// ポイント報酬アセット
		/// </summary>
		[SerializeField]
		GameObject pointRewardObj = null;
		/// <summary>
		/// ランキング報酬アセット
		/// </summary>
		[SerializeField]
		GameObject rankingRewardObj = null;
		/// <summary>
		/// ランキング確認アセット
		/// </summary>
		[SerializeField]
		GameObject rankingConfirmationObj = null;

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		Button closeButton = null;
		/// <summary>
		/// テキスト
		/// </summary>
		[SerializeField]
		Text titleText = null;

		#endregion

		/// <summary>
		/// アイコンのディクショナリー<キー:(キャラクターID,衣装ID) 値:Sprite>
		/// </summary>
		public Dictionary<KeyValuePair<int, int>, Sprite> iconDictionary = new Dictionary<KeyValuePair<int, int>, Sprite>();
		/// <summary>
		/// 名前タグのディクショナリー<キー:デッキ番号　値:Sprite>
		/// </summary>
		public Dictionary<int, Sprite> nameTagDictionary = new Dictionary<int, Sprite>();
		/// <summary>
		/// アイコン読み込みの完了フラグ
		/// </summary>
		[HideInInspector]
		public bool isLoadedIcon = false;
		/// <summary>
		/// 初回フラグ
		/// </summary>
		private bool isFirst = false;
		/// <summary>
		/// ポップアップの状態
		/// </summary>
		private int popupState = 0;

		/// <summary>
		/// イベントID
		/// </summary>
		public int EventId { get; private set; }

		private void SetTabs(int eventType)
		{
			this.pointRewardCheckToggle.gameObject.SetActive(true);
			// Only event type 2 shows the ranking tabs; the point tab is always shown.
			this.rankingRewardCheckToggle.gameObject.SetActive(eventType == 2);
			this.rankingConfirmationToggle.gameObject.SetActive(eventType == 2);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="eventId">イベントID</param>
		public IObservable<Unit> Initialize(int eventId, int eventType, int state)
		{
			var ss = new Subject<Unit>();
			SetUIs();//ポップアップの閉じるボタン,サウンドの設定
			this.popupState = state;
			this.EventId = eventId;
			this.SetTabs(eventType);
			// The returned stream fires once, when icons first finish loading; Take(1) ignores
			// later changes.
			this.ObserveEveryValueChanged(_ => isLoadedIcon)
				.Where(_flag => _flag)
				.Take(1)
				.Subscribe(__ =>
				 {
					 isFirst = true;
					 ss.OnNext(Unit.Default);
					 ss.OnCompleted();
				 })
				.AddTo(this);

			return ss.AsObservable();
		}

		/// <summary>
		/// ポップアップの閉じるボタン、タブの切り替え、表示内容の設定を登録する
		/// </summary>
		private void SetUIs()
		{
			this.closeButton.OnClickAsObservable().Subscribe(OnClickCloseButton).AddTo(this);
			// The tab turning on fires after the one turning off, so it decides popupState.
			this.pointRewardCheckToggle.onValueChanged.AddListener(OnValuePointRewardCheck);
			this.rankingRewardCheckToggle.onValueChanged.AddListener(OnValueRankingRewardCheckToggle);
			this.rankingConfirmationToggle.onValueChanged.AddListener(OnValueRankingConfirmationToggle);
			this.ObserveEveryValueChanged(GetPopupState).Subscribe(PopupSetting).AddTo(this);
		}

		/// <summary>
		/// ポイント報酬チェック
		/// </summary>
		/// <param name="isOn">オンオフ</param>
		private void OnValuePointRewardCheck(bool isOn)
		{
			this.pointRewardCheckToggle.interactable = !isOn;
			this.pointRewardObj.SetActive(isOn);
			// Only the point tab's content is loaded in PopupSetting; states 2 and 3 load nothing.
			this.popupState = 1;
		}
		/// <summary>
		/// ランキング報酬チェック
		/// </summary>
		/// <param name="isOn">オンオフ</param>
		private void OnValueRankingRewardCheckToggle(bool isOn)
		{
			this.rankingRewardCheckToggle.interactable = !isOn;
			this.rankingRewardObj.SetActive(isOn);
			this.popupState = 2;
		}
		/// <summary>
		/// ランキング確認
		/// </summary>
		/// <param name="isOn">オンオフ</param>
		private void OnValueRankingConfirmationToggle(bool isOn)
		{
			this.rankingConfirmationToggle.interactable = !isOn;
			this.rankingConfirmationObj.SetActive(isOn);
			popupState = 3;
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		private void OnClickCloseButton(Unit a)
		{
			this.popAnim.Close().Subscribe(__ => {
				this.bgp.OnNext(1);
				this.bgp.OnCompleted();
			}).AddTo(this);
		}

		/// <summary>
		/// ポップアップの状態取得
		/// </summary>
		private int GetPopupState(EventConfirmationPopup a)
		{
			return popupState;
		}

		/// <summary>
		/// ポップアップの設定
		/// </summary>
		private void PopupSetting(int a)
		{
			switch (popupState)
			{
				case 1://ポイント報酬
					this.titleText.text = "イベントPt報酬";
					// Passes EventId to EventPointRewardCheck's Initialize; isLoadedIcon is set
					// once that reports its icons ready.
					this.eventpointReward.Initialize(this, EventId).Subscribe(__ =>
					{
						this.isLoadedIcon = true;
					}).AddTo(this);
					break;
				case 2://ランキング報酬
					break;
				case 3://ランキング確認
					break;
				default:
					break;
			}
		}
	}
}

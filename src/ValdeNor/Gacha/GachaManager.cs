/**
* @file   GachaManager.cs
* @brief  ガチャマネージャー
* @date   2019/1/22
*/

using DG.Tweening;
using Game.Require;
using VELBEVEX;
using VELBEVEX.Network;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace ValdeNor.Gacha
{
	public class GachaManager : SingletonMonoBehaviour<GachaManager>
	{
		private static bool isRelease = true;

		private GachaStateType gachaStateType;
		private GachaInfoData gachaInfoData = new GachaInfoData();
		private List<Item.ItemData> ticketList = new List<Item.ItemData>();
		private List<Card.GetCardInfo> gachaResultDataList = new List<Card.GetCardInfo>();
		// ガチャ一覧データ（表示用）
		private List<GachaInfoData> gachaInfoDataList = new List<GachaInfoData>();
		private ReplaySubject<GachaStateType> gachaStateObservaber = new ReplaySubject<GachaStateType>();
		private UI.GachaConfirmationPopup gachaConfirmationPopupPrefab;

		#region パブリックプロパティ
		public GachaInfoData GachaInfoData
		{
			get
			{
				return this.gachaInfoData;
			}
		}

		public List<Item.ItemData> TicketList
		{
			get
			{
				return this.ticketList;
			}
		}

		public List<Card.GetCardInfo> GachaResultDataList
		{
			get
			{
				return this.gachaResultDataList;
			}
		}

		// ガチャ一覧データ（表示用）
		public List<GachaInfoData> GachaInfoDataList
		{
			get
			{
				return gachaInfoDataList;
			}
		}

		/// <summary>限界突破情報</summary>
		public LimitBoostInfo LimitBoost { get; private set; }
		#endregion

		/// <summary>
		/// ガチャの状態が変更された時に呼ばれるオブザーバブル型
		/// </summary>
		/// <returns>ガチャの状態が変更された時のオブザーバブル型</returns>
		public IObservable<GachaStateType> GachaStateAsObservable()
		{
			return this.gachaStateObservaber.AsObservable();
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="confirmationPrefab">確認Popupのprefab</param>
		public void Init(UI.GachaConfirmationPopup confirmationPrefab)
		{
			this.gachaConfirmationPopupPrefab = confirmationPrefab;
		}

		/// <summary>
		/// ガチャ実装処理
		/// </summary>
		public void PlayGacha()
		{
			var popup = DontDestroy<PopupManager>.Instance.CreateCustomDialog(this.gachaConfirmationPopupPrefab);
			var gachaConfirmationPopup = (UI.GachaConfirmationPopup)popup.Popup;
			gachaConfirmationPopup.Init
			(
				this.gachaInfoData.CostValue,
				this.gachaInfoData.GachaType == GachaType.PaidOnly,
				this.gachaInfoData.CostType,
				this.gachaInfoData.GachaTitle,
				this.gachaInfoData.TicketID,
				this.gachaInfoData.GachaCountType)
				.Open()
				.Subscribe
				(
					type =>
					{
						if (type == UI.GachaConfirmType.PlayGacha)
						{
							var request = new VELBEVEX.Network.GachaPlay(this.gachaInfoData.GachaID, (int)this.gachaInfoData.GachaCountType, (int)this.gachaInfoData.CostType);
							request.OnRequestAsObservable<VELBEVEX.Network.GachaPlay>()
							.Subscribe(
									nwData =>
									{
										GachaPlay(nwData.ResponseData);
									},
									ex =>
									{
#if UNITY_EDITOR
										Debug.Log(ex);
#endif
									},
									() =>
									{
										//finally
									})
							.AddTo(this);
						}
						else if (type == UI.GachaConfirmType.PurchaseStar)
						{
							DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.Shop, null);
						}
					},
					() =>
					{
						Destroy(popup.gameObject);
					})
				.AddTo(this);
		}

		/// <summary>
		/// ガチャ引く処理
		/// </summary>
		/// <param name="data">レスポンスデータ</param>
		private void GachaPlay(VELBEVEX.Network.GachaPlay.ResponseBody.BasicData data)
		{
			//// アイテム情報取得
			GachaManager.Instance.SetItem(data.TicketList);

			//// ユーザー情報取得
			User.UserMaster.UserData.SetStarValue(data.UserData.FreeStarValue, data.UserData.PaidStarValue);

			var isLimitBoost = false;
			gachaResultDataList.Clear();
			// カード情報を取得
			foreach (var card in data.CardInfoList)
			{
				if (card.CardType == (int)Card.CardType.New)// 新規カード
				{
					Card.CardManager.Instance.AddCardData(card.CardInfo);
				}
				else if (card.CardType == (int)Card.CardType.Dup)// 重複（限界突破カウントアップあり）
				{
					Card.CardManager.Instance.UpdateCardData(card.CardInfo.CardId, card.CardInfo);
				}
				else if (card.CardType == (int)Card.CardType.DupBefore)// 重複（限界突破カウントアップあり前）
				{
					isLimitBoost = true;
				}
				// ガチャ結果表示用データに本カード情報を保存
				var cardInfo = new Card.GetCardInfo(
					card.CardInfo.CardId,
					(Card.CardType)card.CardType,
					card.CardInfo.Rarity,
					card.CardInfo.LimitBreakCount,
					card.AppearanceProductionWords);
				gachaResultDataList.Add(cardInfo);
			}

			this.LimitBoost = new LimitBoostInfo(
				isLimitBoost,
				data.LimitBoostInfo.AfterBoostNum,
				data.LimitBoostInfo.AfterBoostGaugeValue,
				data.LimitBoostInfo.BeforeBoostNum,
				data.LimitBoostInfo.BeforeBoostGaugeValue);

			gachaInfoDataList.Clear();
			foreach (var cost in data.CostList)
			{
				var gachaInfoData = new GachaInfoData(cost, this.gachaInfoData.GachaID, (int)this.gachaInfoData.GachaType, this.gachaInfoData.GachaTitle);
				gachaInfoDataList.Add(gachaInfoData);
			}

			// ガチャ演出シーンへ
			GachaManager.Instance.ChangeGachaState(GachaStateType.Production);
		}

		/// <summary>
		/// ガチャ実装処理
		/// </summary>
		public void PlayTutorialGacha()
		{
			var popup = DontDestroy<PopupManager>.Instance.CreateCustomDialog(this.gachaConfirmationPopupPrefab);
			var gachaConfirmationPopup = (UI.GachaConfirmationPopup)popup.Popup;
			gachaConfirmationPopup.Init
			(
				this.gachaInfoData.CostValue,
				this.gachaInfoData.GachaType == GachaType.PaidOnly,
				this.gachaInfoData.CostType,
				this.gachaInfoData.GachaTitle,
				this.gachaInfoData.TicketID,
				this.gachaInfoData.GachaCountType,
				true)
				.Open()
				.Subscribe
				(
					type =>
					{
						if (type == UI.GachaConfirmType.PlayGacha)
						{
							var request = new VELBEVEX.Network.TutorialGacha();
							request.OnRequestAsObservable<VELBEVEX.Network.TutorialGacha>()
							.Subscribe(
									nwData =>
									{
										var t = DontDestroy<Tutorial.TutorialManager>.Instance;
										t.Progress = 8;
										TutorialGachaPlay(nwData.ResponseData);
									},
									ex =>
									{
#if UNITY_EDITOR
										Debug.Log(ex);
#endif
									},
									() =>
									{
										//finally
									})
							.AddTo(this);
						}
						else if (type == UI.GachaConfirmType.PurchaseStar)
						{

						}
					},
					() =>
					{
						Destroy(popup.gameObject);
					})
				.AddTo(this);
		}

		/// <summary>
		/// チュートリアルガチャカード獲得処理
		/// </summary>
		/// <param name="data">レスポンスデータ</param>
		public void TutorialGachaResult(VELBEVEX.Network.TutorialGacha.ResponseBody.BasicData data)
		{
			gachaResultDataList.Clear();
			var saveData = VELBEVEX.JsonSaveData<Tutorial.TutorialSaveData>.Load();
			User.UserMaster.Init(saveData.UserInfo);
			User.UserMaster.UserData.SetCurrentActionValue(30, 30, 60, 0);
			var card = data.CardInfoList.CardInfo;
			Card.CardManager.Instance.AddCardData(card);
			var cardInfo = new Card.GetCardInfo(
				card.CardId,
				Card.CardType.New,
				card.Rarity,
				card.LimitBreakCount,
				string.Empty);
			gachaResultDataList.Add(cardInfo);

			DontDestroy<SceneManage.SceneLoader>.Instance.ChangeScene(
				SceneManage.Scene.Scenes.Menu,
				null,
				new[] { SceneManage.Scene.Scenes.GachaResult });
		}

		/// <summary>
		/// ガチャ引く処理
		/// </summary>
		/// <param name="data">レスポンスデータ</param>
		private void TutorialGachaPlay(VELBEVEX.Network.TutorialGacha.ResponseBody.BasicData data)
		{
			var saveData = VELBEVEX.JsonSaveData<Tutorial.TutorialSaveData>.Load();
			saveData.GachaData = data;
			saveData.Save();

			gachaResultDataList.Clear();

			// カード情報を取得
			var card = data.CardInfoList.CardInfo;
			Card.CardManager.Instance.AddCardData(card);

			// ガチャ結果表示用データに本カード情報を保存
			var cardInfo = new Card.GetCardInfo(
				card.CardId,
				Card.CardType.New,
				card.Rarity,
				card.LimitBreakCount,
				string.Empty);
			gachaResultDataList.Add(cardInfo);
			LimitBoost = new LimitBoostInfo(false, 0, 0, 0, 0);

			// ガチャ演出シーンへ
			GachaManager.Instance.ChangeGachaState(GachaStateType.Production);
		}

		/// <summary>
		/// アイテム情報取得
		/// </summary>
		/// <param name="itemDataArray">アイテム情報</param>
		public void SetItem(VELBEVEX.Network.Common.ItemData[] itemDataArray)
		{
			ticketList.Clear();
			foreach (var item in itemDataArray)
			{
				var itemData = new Item.ItemData(item);
				ticketList.Add(itemData);
			}
		}

		/// <summary>
		/// ガチャの状態を変更する
		/// </summary>
		/// <param name="nextState">次のシーンの状態</param>
		public void ChangeGachaState(GachaStateType nextState)
		{
			//アプリ破棄を中断
			isRelease = false;

			this.gachaStateType = nextState;
			Debug.Log("<color=green>ChangeGachaState: " + nextState.ToString() + "</color>");
			switch (this.gachaStateType)
			{
				// 天井状態 空き時間経過表示演出
				case GachaStateType.Top:
					DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.Gacha, null);
					break;
				// 演出
				case GachaStateType.Production:
					DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.GachaProduction, null);
					break;
				// 結果
				case GachaStateType.Result:
					DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.GachaResult, null);
					break;
			}
		}

		/// <summary>
		/// オブザーバーを通知する
		/// </summary>
		public void GachaStateOnNext()
		{
			if (this.gachaStateObservaber != null)
			{
				// シーン遷移を通知
				this.gachaStateObservaber.OnNext(this.gachaStateType);
			}
		}

		/// <summary>
		/// アプリケーションの破棄処理
		/// </summary>
		public static void Release()
		{
			if (Exists() && isRelease)
			{
				Destroy(Instance.gameObject);
			}
			else
			{
				isRelease = true;
			}
		}

		/// <summary>
		/// 破棄時の処理
		/// </summary>
		protected override void OnDestroy()
		{
			this.gachaInfoData = null;
			this.ticketList.Clear();
			this.ticketList = null;
			this.gachaResultDataList.Clear();
			this.gachaResultDataList = null;
			this.gachaInfoDataList.Clear();
			this.gachaInfoDataList = null;
			base.OnDestroy();
		}
	}
}

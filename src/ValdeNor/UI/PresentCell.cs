/*
 * One row of the present box list. It shows a present's name, count, icon and remaining time, and
 * claims the present from the server when its receive button is clicked. PresentBoxPopup owns the
 * data lists, the icon cache and the infinite scroll; a cell reads and edits them through the
 * popup field set by Initialize. After a claim, the helper for the returned kind removes the
 * present from presentDataList and sortedDataList, rebuilds the scroll with SetPresentItem, and
 * hides the block image that ReceveAction showed at the start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using ValdeNor.UI.Common;
using VELBEVEX.Network;
using ValdeNor.Menu;
using ValdeNor.User;
using ValdeNor.Item;
using ValdeNor.Card;
using ValdeNor.LocalizeText;

namespace ValdeNor.UI
{
	public class PresentCell : MonoBehaviour
	{
		[SerializeField] private Text nameText = null;
		[SerializeField] private Text descriptionText = null;
		[SerializeField] private Text countText = null;
		[SerializeField] private Text deadlineText = null;
		[SerializeField] private Button receiveButton = null;
		[SerializeField] private Image itemIconImage = null;
		[SerializeField] private GameObject itemTextObj = null;
		[SerializeField] private GameObject cardTextObj = null;
		[SerializeField] private Text cardNameText = null;
		[SerializeField] private Text charaNameText = null;
		[SerializeField] private Text cardDescriptionText = null;
		[SerializeField] private Text cardCountText = null;
		/// <summary>
		/// Owning popup whose lists, cache and scroll this cell edits; it stays null until
		/// Initialize runs.
		/// </summary>
		private PresentBoxPopup popup = null;
		/// <summary>
		/// Entry this cell shows. After a claim it is removed by reference from both of the popup's
		/// lists.
		/// </summary>
		private PresentBoxPopup.PresentData presentData = null;
		private int itemCount = 0;
		private string itemName = null;
		private string description = null;
		private int itemId = 0;
		public int Deadline { get; private set; }
		public int ItemType { get; private set; }
		public int PresentId { get; private set; }

		/// <summary>
		/// Subscribes the click once per component. Initialize may run many times on a recycled
		/// cell without adding subscriptions.
		/// </summary>
		private void Awake()
		{
			ReceiveButton();
		}

		private void CreateRewardDialog(HomePresentGet nwData)
		{
			// Runs only for a successful item claim. The cleanup waits for the reward popup's
			// close callback, so the row stays until the player dismisses the popup.
			RewardData data = new RewardData(nwData.ResponseData.PresentInfo);
			PopupManager.Instance.OpenRewardPopup(data, LocalizeTextManager.GetText(TextType.Reward.GetTextPresent), () => {
				popup.presentDataList.Remove(presentData);
				popup.sortedDataList.Remove(presentData);
				// Rebuilds the scroll over the shortened sortedDataList, using SetPresentItem to
				// fill each row.
				popup.infiniteScrollPresent.Initialize(SetPresentItem, popup.sortedDataList.Count);
				popup.SetPresentCountText();
				popup.infiniteScrollPresent.SetScrollRange(popup.sortedDataList.Count);
				popup.HideBlockImage();
			});
		}

		private void CreateGetCardDialog(HomePresentGet nwData)
		{
			// Builds the card shown by the reward popup from the server's card info; Enum.ToObject
			// turns the int CardType into the enum.
			var info = new Card.GetCardInfo(nwData.ResponseData.CardInfo.CardId, (CardType)System.Enum.ToObject(typeof(CardType), nwData.ResponseData.CardType), nwData.ResponseData.CardInfo.Rarity, nwData.ResponseData.CardInfo.LimitBreakCount, string.Empty);

			var animator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(Game.Require.DontDestroy<PopupManager>.Instance.RewardPopup);
			// This local popup is the RewardPopup and hides the field, so the present box popup is
			// reached through this.popup below.
			var popup = (RewardPopup)animator.Popup;
			// When the popup emits a value, the present is dropped from both lists and the scroll
			// is rebuilt. On completion the dialog object is destroyed, the count text is
			// refreshed and the block image is hidden.
			popup.Initialize(info).Open().Subscribe(_ => {
				this.popup.presentDataList.Remove(presentData);
				this.popup.sortedDataList.Remove(presentData);
				this.popup.infiniteScrollPresent.SetScrollRange(this.popup.sortedDataList.Count);
				this.popup.infiniteScrollPresent.Initialize(SetPresentItem, this.popup.sortedDataList.Count);
			},
			() => {
				GameObject.Destroy(animator.gameObject);
				this.popup.SetPresentCountText();
				this.popup.infiniteScrollPresent.SetScrollRange(this.popup.sortedDataList.Count);
				this.popup.HideBlockImage();
			}).AddTo(this);
		}

		private void StartLimitBoostAnim(HomePresentGet.ResponseBody.BasicData data)
		{
			// Unlike the other branches, the list cleanup and HideBlockImage run right after the
			// animation is created, without waiting for it to end.
			var anim = GameObject.Instantiate(popup.LimitBoostAnim);
			anim.Init(data.LimitBoostInfo.BeforeBoostNum, data.LimitBoostInfo.BeforeBoostGaugeValue, data.LimitBoostInfo.AfterBoostNum, data.LimitBoostInfo.AfterBoostGaugeValue);
			popup.presentDataList.Remove(presentData);
			popup.sortedDataList.Remove(presentData);
			popup.infiniteScrollPresent.Initialize(SetPresentItem, popup.sortedDataList.Count);
			popup.SetPresentCountText();
			popup.infiniteScrollPresent.SetScrollRange(popup.sortedDataList.Count);
			popup.HideBlockImage();
		}


		/// <summary>
		/// Presentの各セルにデータをセットする
		/// </summary>
		/// <param name="trans"></param>
		/// <param name="index"></param>
		private void SetPresentItem(Transform trans, int index)
		{
			// null回避
			if (index < 0 || index >= popup.sortedDataList.Count)
			{
				// The infinite scroll calls this for each row. An index outside sortedDataList,
				// such as one past the end after a removal, hides the row instead of filling it.
				trans.gameObject.SetActive(false);
				return;
			}
			trans.gameObject.SetActive(true);
			PresentCell cell = trans.GetComponent<PresentCell>();
			if (popup.sortedDataList.Count > 0)
			{
				// Initializes the row's own PresentCell, which may be a different instance from
				// this one.
				cell.Initialize(popup, popup.sortedDataList[index]);
			}
		}
		
		/// <summary>
		/// アイテム画像をセットする
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="itemType"></param>
		/// <param name="popup"></param>
		private void SetSprites(int itemId, int itemType, PresentBoxPopup popup, System.Action endAction = null)
		{
			// Cache key is (itemType, itemId) in the popup's iconDictionary, which all cells
			// share, so a loaded icon is reused by later rows.
			var spriteKey = new KeyValuePair<int, int>(itemType, itemId);
			if (popup.iconDictionary.ContainsKey(spriteKey))
			{
				// リストにスプライトがあるなら使う
				if (popup.iconDictionary[spriteKey] != null)
				{
					itemIconImage.sprite = popup.iconDictionary[spriteKey];
					itemIconImage.rectTransform.sizeDelta = ItemManager.Instance.GetIconSize(ItemIconSize.Medium);
				}
				// スプライトがないなら無しのアイコンをセット
				else
				{
					itemIconImage.sprite = null;
					itemIconImage.color = Color.white;
				}
				// Reactivates the cell that Initialize hid, then reports completion.
				gameObject.SetActive(true);
				if (endAction != null) endAction();
			}
			// なければ読み込んでリストに格納してセットする
			else
			{
				ItemManager.Instance.LoadItemSprite(itemId, (ItemType)System.Enum.ToObject(typeof(ItemType), itemType), (iconSprite) =>
				{
					// A failed load shows no sprite, caches nothing and does not reactivate the
					// cell. The next Initialize for that key therefore tries loading again.
					if (iconSprite == null)
					{
						itemIconImage.sprite = null;
						itemIconImage.color = Color.white;
						if (endAction != null) endAction();
						return;
					}
					itemIconImage.sprite = iconSprite;
					itemIconImage.rectTransform.sizeDelta = ItemManager.Instance.GetIconSize(ItemIconSize.Medium);
					// Two cells can load the same key at the same time, so the key is checked
					// again before Add.
					if (!popup.iconDictionary.ContainsKey(spriteKey))
					{
						popup.iconDictionary.Add(spriteKey, iconSprite);
					}
					gameObject.SetActive(true);
					if (endAction != null) endAction();
				});
			}
		}

		/// <summary>
		/// Initialize
		/// </summary>
		/// <param name="popup"></param>
		/// <param name="data"></param>
		public void Initialize(PresentBoxPopup popup, PresentBoxPopup.PresentData data, System.Action endAction = null)
		{
			// Hidden until SetSprites finishes, so a recycled row is not shown with the previous
			// present's icon.
			gameObject.SetActive(false);
			this.popup = popup;
			presentData = data;
			
			// 表示項目を設定
			itemName = data.ItemName;
			description = data.Description;
			itemCount = data.ItemCount;
			PresentId = data.PresentId;
			ItemType = data.ItemType;
			Deadline = data.Deadline;
			itemId = data.ItemId;

			// 期限なし
			if (data.Deadline <= -1)
			{
				// Deadline mapping: -1 or less means no limit, 0 means today, 1 to 3 uses the
				// FewLimit text and anything higher uses MoreLimit. For example, Deadline 2
				// formats FewLimit with 2.
				deadlineText.text = LocalizeTextManager.GetText(TextType.PresentBox.NonLimit);
			}
			// 期限今日
			else if (data.Deadline == 0)
			{
				deadlineText.text = LocalizeTextManager.GetText(TextType.PresentBox.TodayLimit);
			}
			// 残り少ない
			else if (data.Deadline <= 3)
			{
				deadlineText.text = string.Format(LocalizeTextManager.GetText(TextType.PresentBox.FewLimit), data.Deadline);
			}
			// 通常
			else
			{
				deadlineText.text = string.Format(LocalizeTextManager.GetText(TextType.PresentBox.MoreLimit), data.Deadline);
			}

			// The texts below are written straight away while the icon may arrive later; endAction
			// fires only when the icon step finishes.
			SetSprites(itemId, ItemType, popup, endAction);
			// カード対応
			if (ItemType == 10)
			{
				// ItemType 10 uses the card layout. GetOnlyCardName extracts the card part of
				// itemName, and Replace removes every occurrence of that part to leave the
				// character name.
				itemTextObj.SetActive(false);
				cardTextObj.SetActive(true);
				var cardName = popup.GetOnlyCardName(itemName);
				cardNameText.text = cardName;
				charaNameText.text = itemName.Replace(cardName, string.Empty);
				cardDescriptionText.text = description;
				cardCountText.text = string.Format("{0}", itemCount);
			}
			// ほかはこっち
			else
			{
				itemTextObj.SetActive(true);
				cardTextObj.SetActive(false);
				nameText.text = itemName;
				descriptionText.text = description;
				countText.text = string.Format("{0}", itemCount);
			}
		}

		private void ReceveAction(Unit __)
		{
			// Blocks input while the request runs. Each handled branch below ends with
			// HideBlockImage, either directly or after a dialog closes.
			popup.ShowBlockImage();
			var nw = new HomePresentGet(PresentId);
			// Branches first on the claimed kind (item, new card, recovered card, limit boost)
			// and, for items, on ReceiveMessageType. A value that matches none of the branches
			// does nothing further here, including no HideBlockImage.
			nw.OnRequestAsObservable().Subscribe(nwData =>
			{
				// アイテムの場合(カードじゃない場合)
				if (nwData.ResponseData.CardType == (int)CardType.Item)
				{
					// なにも問題ないとき
					if (nwData.ResponseData.ReceiveMessageType == (int)ItemReceiveType.OK) // プレゼント受け取り成功
					{
						// Successful item claim; the row is removed in the reward dialog's close
						// callback.
						CreateRewardDialog(nwData);
						if (ItemType == 98) // フリースターという特殊のアイテムだったら
						{
							// Item type 98 also raises the locally held free star count by
							// itemCount; for example, 100 held plus 5 received gives 105.
							UserMaster.UserData.SetFreeStar(UserMaster.UserData.FreeStarValue + itemCount);
						}
					}
					// 受け取り上限を超えたとき
					else if (nwData.ResponseData.ReceiveMessageType == (int)ItemReceiveType.Error)
					{
						// Over the receive limit, the present stays in the list and only the block
						// image is lifted when the dialog answers.
						Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog()
														  .OpenYes(LocalizeTextManager.GetText(TextType.PresentBox.WarningTitle),
																   LocalizeTextManager.GetText(TextType.PresentBox.ItemLimitExceeded),
																   LocalizeTextManager.GetText(TextType.Common.OK))
														  .Subscribe((int _) => popup.HideBlockImage())
														  .AddTo(this);
					}
					// 通信失敗
					else if (nwData.ResponseData.ReceiveMessageType == (int)ItemReceiveType.Fail)
					{
						// On Fail, the block is lifted when the dialog completes, and the popup
						// reloads its present data through SetPresentData.
						Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog()
														  .OpenYes(LocalizeTextManager.GetText(TextType.PresentBox.WarningTitle),
																   LocalizeTextManager.GetText(TextType.PresentBox.NetworkError),
																   LocalizeTextManager.GetText(TextType.Common.OK))
														  .Subscribe(_ =>
														  {
														  }, () =>
														  {
															  this.popup.HideBlockImage();
															  this.popup.SetPresentData();
														  })
														  .AddTo(this);
					}
				}
				// カードだったら
				else if (nwData.ResponseData.CardType == (int)CardType.New)
				{
					// カードを新規追加
					CardManager.Instance.AddCardData(nwData.ResponseData.CardInfo);
					// New and Recovery show the same card dialog; they differ only in whether
					// CardManager adds or updates the local card first.
					CreateGetCardDialog(nwData);
				}
				else if (nwData.ResponseData.CardType == (int)CardType.Recovery)
				{
					// カードを更新
					CardManager.Instance.UpdateCardData(nwData.ResponseData.CardInfo.CardId, nwData.ResponseData.CardInfo);
					CreateGetCardDialog(nwData);
				}
				else if (nwData.ResponseData.CardType == (int)CardType.LimitBoost)
				{
					// LimitBoost opens no dialog; StartLimitBoostAnim plays the boost and
					// refreshes the list.
					StartLimitBoostAnim(nwData.ResponseData);
				}
			}, ex =>
			{
				// On a request error the present stays listed, and the block is lifted once the
				// network error dialog answers.
				Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog()
												  .OpenYes(LocalizeTextManager.GetText(TextType.PresentBox.WarningTitle),
														   LocalizeTextManager.GetText(TextType.PresentBox.NetworkError),
														   LocalizeTextManager.GetText(TextType.Common.OK))
												  .Subscribe((int _) => popup.HideBlockImage())
												  .AddTo(this);
			}, () =>
			{
				
			}).AddTo(this);
		}

	/// <summary>
	/// 受け取る
	/// </summary>
	public void ReceiveButton()
		{
			// Each call adds another click subscription; Awake calls it once.
			receiveButton.OnClickAsObservable().Subscribe(ReceveAction).AddTo(this);
		}
	}
}

/*
 * Shows the cards from a gacha draw. SetResult picks which follow-up buttons the player may use,
 * clones one card view per entry in GachaManager's result list, and starts ResultAnimPlay. That
 * coroutine waits for asset loading, then plays card-in, shine and limit-break or item-conversion
 * effects in timed steps over the shared card list. It may pop up the limit boost animation, and
 * only then shows the buttons picked earlier and advances the gacha state one second later.
 * OnDestroy releases GachaManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VELBEVEX.AssetBundle;
using ValdeNor.Card;
using ValdeNor.Item;
using ValdeNor.Menu;
using ValdeNor.UI;
using ValdeNor.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Gacha
{
	public class GachaResult : MenuChildScene
	{
		//ガチャ結果表示の簡易Fade終了後にアニメーション再生を開始するまでの時間
		[Header("Fadeが終わってからアニメーションがスタートするまでの時間")]
		[SerializeField]
		private float animStartTime = 1.0f;
		//次のカードを出す時間
		[Header("次のカードを出す時間")]
		[SerializeField]
		private float nextCardInTime = 0.05f;
		//カード演出待ち時間
		[Header("カード演出待ち時間")]
		[SerializeField]
		private float cardInWaitTime = 0.333f;
		//カードが光るアニメーション待ち時間
		[Header("カードが光るアニメーション待ち時間")]
		[SerializeField]
		private float reflectionWaitTime = 1.2f;
		//限界突破とアイテム変換待ち時間
		[Header("限界突破とアイテム変換待ち時間")]
		[SerializeField]
		private float lbOrItemWaitTime = 1.0f;

		[SerializeField] private Button okButton;
		[SerializeField] private GachaButton oneMoreButton;
		[SerializeField] private GachaButton tenTimesButton;

		[SerializeField] private GetCardContent gachaResultContent;
		[SerializeField] private Transform gachaResultContentParent;

		[SerializeField] private Animator bgAnim;

		[SerializeField] private LimitBoostAnim limitBoostAnim;

		/// <summary>
		/// Card views in draw order; each effect pass in ResultAnimPlay walks this list front to
		/// back.
		/// </summary>
		private List<GetCardContent> gachaResultContentList = new List<GetCardContent>();

		/// <summary>
		/// Chosen in SetResult but only applied at the end of ResultAnimPlay, so the buttons stay
		/// hidden while the effects play.
		/// </summary>
		private ButtonType buttonType;

		public override void Init(System.Action initEndEvent = null)
		{
			// SetResult runs before the OK subscription and base.Init, so the cards and the
			// coroutine exist before the base scene setup runs.
			SetResult();
			// The scene joined the OK button to the return to the gacha top.
			okButton.OnClickAsObservable().Subscribe(ReturnToTop).AddTo(this);
			base.Init(initEndEvent);
		}

		public void SetResult()
		{
			bgAnim.enabled = false;
			// Resetting to None and applying it hides all three buttons until the effects end.
			buttonType = ButtonType.None;
			SetActiveButton();

			// Checked in order and the first match wins: the tutorial keeps None; an empty gacha
			// list or a discounted gacha gets OK only; a ticket gacha gets OK plus one-more only
			// while its ticket count is above zero; a ten-draw gets one-more; a single draw gets
			// all three. Any other count type leaves None.
			if (!User.User.IsTutorialEnd)
			{
				//チュートリアル中はボタンを表示しない
			}
			else if (GachaManager.Instance.GachaInfoDataList.Count == 0 || GachaManager.Instance.GachaInfoData.DiscountType != DiscountType.None)
			{
				buttonType = ButtonType.OKOnly;
			}
			else if (GachaManager.Instance.GachaInfoData.CostType == CostType.Ticket)
			{
				buttonType = ButtonType.OKOnly;
				ItemData ticketData = GachaManager.Instance.TicketList.FirstOrDefault(t => t.ItemID == GachaManager.Instance.GachaInfoData.TicketID);
				if (ticketData != null)
				{
					if (ticketData.ItemCount > 0)
					{
						buttonType = ButtonType.OneMore;
					}
				}
			}
			else if (GachaManager.Instance.GachaInfoData.GachaCountType == GachaCountType.Tens)
			{
				buttonType = ButtonType.OneMore;
			}
			else if (GachaManager.Instance.GachaInfoData.GachaCountType == GachaCountType.Once)
			{
				buttonType = ButtonType.All;
			}

			// The template is turned off first, so the clones made from it in CreateResultContent
			// start inactive too.
			gachaResultContent.gameObject.SetActive(false);
			foreach (var data in GachaManager.Instance.GachaResultDataList)
			{
				CreateResultContent(data);
			}

			StartCoroutine(ResultAnimPlay());
		}

		/// <summary>
		/// 用途に応じたボタンのセット
		/// </summary>
		private void SetActiveButton()
		{
			switch (buttonType)
			{
				case ButtonType.None:
					SetActiveButton(false, false, false);
					break;

				case ButtonType.OKOnly:
					SetActiveButton(true, false, false);
					break;

				case ButtonType.All:
					SetActiveButton(true, true, true);

					// Looks for the single-draw and ten-draw gachas with the same cost type as the
					// current one; a button with no match is hidden.
					GachaInfoData onceGacha =
						GachaManager.Instance.GachaInfoDataList.FirstOrDefault(
							info =>
								info.GachaCountType == GachaCountType.Once
								&& info.CostType == GachaManager.Instance.GachaInfoData.CostType);
					if (onceGacha != null)
					{
						oneMoreButton.SetResultData(onceGacha);
					}
					else
					{
						oneMoreButton.gameObject.SetActive(false);
					}

					GachaInfoData tensGacha =
						GachaManager.Instance.GachaInfoDataList.FirstOrDefault(
							info =>
								info.GachaCountType == GachaCountType.Tens
								&& info.CostType == GachaManager.Instance.GachaInfoData.CostType);
					if (tensGacha != null)
					{
						tenTimesButton.SetResultData(tensGacha);
					}
					else
					{
						tenTimesButton.gameObject.SetActive(false);
					}
					break;

				case ButtonType.OneMore:
					SetActiveButton(true, true, false);

					// Repeats the same gacha kind, with the same cost and count type, limited to
					// ten-draws or ticket gachas, which are the cases where SetResult chooses
					// OneMore.
					GachaInfoData oneMoreGacha =
						GachaManager.Instance.GachaInfoDataList.FirstOrDefault(
							info =>
								(info.CostType == GachaManager.Instance.GachaInfoData.CostType)
								&& (info.GachaCountType == GachaManager.Instance.GachaInfoData.GachaCountType)
								&& (info.GachaCountType == GachaCountType.Tens || info.CostType == CostType.Ticket));
					if (oneMoreGacha != null)
					{
						oneMoreButton.SetResultData(oneMoreGacha);
					}
					else
					{
						oneMoreButton.gameObject.SetActive(false);
					}
					break;
			}
		}
		/// <summary>
		/// ボタンの表示切り替え
		/// </summary>
		/// <param name="isOk"></param>
		/// <param name="isOneMore"></param>
		/// <param name="isTen"></param>
		private void SetActiveButton(bool isOk, bool isOneMore, bool isTen)
		{
			okButton.gameObject.SetActive(isOk);
			oneMoreButton.gameObject.SetActive(isOneMore);
			tenTimesButton.gameObject.SetActive(isTen);
		}

		/// <summary>
		/// 結果画面で演出を見るカードを生成
		/// </summary>
		/// <param name="data"></param>
		private void CreateResultContent(GetCardInfo data)
		{
			GetCardContent newData = Instantiate(gachaResultContent, gachaResultContentParent);
			newData.Set(data);
			gachaResultContentList.Add(newData);
		}

		/// <summary>
		/// 演出再生
		/// </summary>
		private IEnumerator ResultAnimPlay()
		{
			// Card effects wait for any asset loading to finish first.
			yield return new WaitWhile(() => AssetLoader.IsLoading);
			//Fade終了後、animStartTime秒後に演出を再生
			yield return new WaitForSeconds(animStartTime);

			bgAnim.enabled = true;

			//演出カード表示
			foreach (var card in gachaResultContentList)
			{
				// With the default 0.05 s gap, ten cards take 0.5 s to all start entering.
				card.PlayCardInAnim();
				yield return new WaitForSeconds(nextCardInTime);
			}

			//カード待ち
			yield return new WaitForSeconds(cardInWaitTime);

			// Every card up to and including the first one of rarity 4 or more gets the sound
			// flag, and later cards get false. Rarities 3, 4, 5 give true, true, false.
			bool isPlayReflecitonSE = true;
			//カードが光る演出再生
			foreach (var card in gachaResultContentList)
			{
				card.PlayReflectionAnim(isPlayReflecitonSE);
				if (card.InfoData.Rarity >= 4 && isPlayReflecitonSE)
				{
					isPlayReflecitonSE = false;
				}
			}

			//Reflection時間待ち
			yield return new WaitForSeconds(reflectionWaitTime);

			// Same rule for the limit-break sound: it stays on until the first card whose type is
			// Limit has been given it.
			bool isPlayLimitBreakSE = true;
			//限界突破 or アイテム変換演出再生
			foreach (var card in gachaResultContentList)
			{
				card.LimitBreakOrItemConversion(isPlayLimitBreakSE);
				if (card.InfoData.CardType == CardType.Limit && isPlayLimitBreakSE)
				{
					isPlayLimitBreakSE = false;
				}
			}

			// With default timings, the steps after loading add up to about 1.0 + 0.5 (ten cards)
			// + 0.333 + 1.2 + 1.0 = 4.03 s before the buttons appear.
			yield return new WaitForSeconds(lbOrItemWaitTime);

			//限界突破演出
			if (GachaManager.Instance.LimitBoost.IsLimitBoost)
			{
				// The popup is created without a parent and takes the before and after boost count
				// and gauge values from GachaManager.
				var popup = Instantiate(limitBoostAnim);
				popup.Init(
					GachaManager.Instance.LimitBoost.BeforeBoostNum,
					GachaManager.Instance.LimitBoost.BeforeBoostGaugeValue,
					GachaManager.Instance.LimitBoost.AfterBoostNum,
					GachaManager.Instance.LimitBoost.AfterBoostGaugeValue);
			}

			// Applies the buttonType chosen in SetResult now that the effects are done.
			SetActiveButton();
			// The gacha state moves on one second after the buttons appear.
			Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ => GachaManager.Instance.GachaStateOnNext());
		}

		private void OnDestroy()
		{
			gachaResultContentList.Clear();
			GachaManager.Release();
		}

		/// <summary>
		/// ガチャトップへ戻る
		/// </summary>
		private static void ReturnToTop(Unit _)
		{
			GachaManager.Instance.ChangeGachaState(GachaStateType.Top);
		}

		/// <summary>
		/// None hides all buttons; OKOnly shows OK; All shows OK, one-more and ten-times; OneMore
		/// shows OK and one-more.
		/// </summary>
		private enum ButtonType
		{
			None,
			OKOnly,
			All,
			OneMore,
		}
	}
}

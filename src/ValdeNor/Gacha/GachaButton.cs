/*
 * Shows one gacha option as a button. Set builds the button's GachaInfoData from a list entry, and
 * SetResultData builds it from a finished draw. Either path then refreshes the labels, the icon
 * and the cost. Only Set adds the bonus and discount description. SetCost colors the price by
 * comparing the user's stars with the price that applies. A click copies this button's data into
 * GachaManager's shared GachaInfoData and starts a normal or a tutorial draw.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.LocalizeText;
using ValdeNor.Item;
using ValdeNor.User;
using VELBEVEX;
using VELBEVEX.Network;

namespace ValdeNor.Gacha
{
	public class GachaButton : MonoBehaviour
	{
		public GachaInfoData GachaInfoData { get { return gachaInfoData; } }

		[SerializeField]
		Text gachaText;

		[SerializeField]
		Text costText;

		[SerializeField]
		GameObject descriptionObj;

		[SerializeField]
		Text descriptionText;

		[SerializeField]
		Button gachaButton;

		[SerializeField]
		GameObject grayImageObj;

		[SerializeField]
		Transform iconParent;

		[Header("デフォルトのコスト文字カラー")]
		[SerializeField]
		Color costColor;

		[Header("スターが足りないときの文字カラー")]
		[SerializeField]
		Color notEnoughStarColor;

		/// <summary>
		/// Index 0 holds the single-draw label and index 1 the ten-draw label. Both arrays are
		/// indexed by the count type minus 1.
		/// </summary>
		string[] gachaTextNames;

		string[] paidGachaTextNames;

		GachaInfoData gachaInfoData;

		ItemImage itemImage;

        /// <summary>ガチャの内容を設定</summary>
		public void Set(CommonGacha.CostData data, int gachaID, int gachaType, int bonus, string gachaTitle)
		{
			gachaInfoData = new GachaInfoData(data, gachaID ,gachaType, gachaTitle);
            InitText();
			InitActive();
			SetIcon();
			SetCost(data.DiscountValue);
			SetDescription(bonus);
			// InitText must run first to fill the arrays. A count type of 1 picks index 0 and 2
			// picks index 1; any other value is out of range for these two-entry arrays. A
			// gachaType of 4 picks the paid-star wording.
			gachaText.text = gachaType == 4 ? paidGachaTextNames[data.GachaCountType - 1] : gachaTextNames[data.GachaCountType - 1];
		}

		/// <summary>ガチャの結果を反映</summary>
		public void SetResultData(GachaInfoData data)
		{
			// The button keeps its own new GachaInfoData instance, filled from data through Set.
			gachaInfoData = new GachaInfoData();
			gachaInfoData.Set(data);
			InitText();
			InitActive();
			SetIcon();
			SetCost(gachaInfoData.DiscountValue);

			// The ten-draw label appears only when this is a ten-draw button and the manager's
			// current draw was a single one. Every other case reads "one more". SetDescription is
			// not called here, so the description stays hidden by InitActive.
			if (gachaInfoData.GachaCountType == GachaCountType.Tens && SingletonMonoBehaviour<GachaManager>.Instance.GachaInfoData.GachaCountType == GachaCountType.Once)
			{
				gachaText.text = gachaInfoData.GachaType == GachaType.PaidOnly ? paidGachaTextNames[(int)gachaInfoData.GachaCountType - 1] : gachaTextNames[(int)gachaInfoData.GachaCountType - 1];
			}
			else
			{
				gachaText.text = LocalizeTextManager.GetText(TextType.Gacha.ButtonOneMore);
			}
		}

        /// <summary>文言を初期化</summary>
        void InitText()
		{
			gachaTextNames = new string[]
			{
				LocalizeTextManager.GetText(TextType.Gacha.ButtonOnce),
				LocalizeTextManager.GetText(TextType.Gacha.ButtionTens)
			};

			paidGachaTextNames = new string[]
			{
				LocalizeTextManager.GetText(TextType.Gacha.ButtonOncePaidStar),
				LocalizeTextManager.GetText(TextType.Gacha.ButtonTensPaidStar)
			};
		}

		void InitActive()
		{
			// Hides the description by default. SetDescription shows it again only for a bonus or
			// a discount.
			descriptionObj.SetActive(false);
		}

        /// <summary>割引の文字を表示</summary>
		void SetDescription(int bonus)
		{
			// 割引の説明文
			if (gachaInfoData.GachaCountType == GachaCountType.Tens)
			{
				// Bonus text applies only to ten-draws. Bonus values outside these two cases leave
				// the description hidden, and the discount switch below may overwrite the text.
				switch ((BonusType)bonus)
				{
                    // 4+1の場合に4以上の文字が入る
					case BonusType.ConfirmFourOrMore:
						descriptionObj.SetActive(true);
						descriptionText.text = LocalizeTextManager.GetText(TextType.Gacha.ConfirmFourOrMore);
						break;

					case BonusType.ConfirmFiveOrMore:
						descriptionObj.SetActive(true);
						descriptionText.text = LocalizeTextManager.GetText(TextType.Gacha.ConfirmFive);
						break;
				}
			}

			switch (gachaInfoData.DiscountType)
			{
				case DiscountType.Daily:
					descriptionObj.SetActive(true);

					// With no uses left, the daily-reset text replaces the discount count.
					if (gachaInfoData.RemainingDiscountNum == 0)
					{
						// 0の場合に、毎日更新の文字列
						descriptionText.text = LocalizeTextManager.GetText(TextType.Gacha.DailyReset);
					}
					else
					{
						descriptionText.text = string.Format(LocalizeTextManager.GetText(TextType.Gacha.DailyDiscount), gachaInfoData.DiscountNum);
					}
					break;

				case DiscountType.Discount:
					descriptionObj.SetActive(true);
					// A DiscountNum of 1 shows the single-use text. Otherwise the remaining count
					// is formatted in, e.g. DiscountNum 3 with 2 left shows 2.
					descriptionText.text = gachaInfoData.DiscountNum == 1 ? LocalizeTextManager.GetText(TextType.Gacha.DiscountOnce) : string.Format(LocalizeTextManager.GetText(TextType.Gacha.Discount), gachaInfoData.RemainingDiscountNum);
					break;
			}

			// An exhausted discount locks the button. For example, DiscountType Daily with
			// RemainingDiscountNum 0 disables the button and shows the gray overlay.
			if(gachaInfoData.DiscountType != DiscountType.None && gachaInfoData.RemainingDiscountNum == 0)
			{
				gachaButton.interactable = false;
				grayImageObj.SetActive(true);
			}
			else
			{
				gachaButton.interactable = true;
				grayImageObj.SetActive(false);
			}
		}

        /// <summary>ガチャのアイコンを設定</summary>
		void SetIcon()
		{
			if (gachaInfoData.CostType == CostType.Star)
			{
				// Star-costed gachas show the free-star icon with id 0. All other gachas show
				// their ticket's icon, both at 48x48.
				itemImage = ItemManager.Instance.CreateItemImage(0, iconParent, new Vector2(48, 48), ItemType.FreeStar);
			}
			else
			{
				itemImage = ItemManager.Instance.CreateItemImage(gachaInfoData.TicketID, iconParent, new Vector2(48, 48), ItemType.Ticket);
			}
		}

        /// <summary>ガチャのコストを表示</summary>
		void SetCost(int discountValue = 0)
		{
			if(gachaInfoData.CostType == CostType.Star)
			{
				// The discounted price is shown only while a discount exists with uses left.
				// Otherwise CostValue is shown.
				if(gachaInfoData.DiscountType == DiscountType.None || gachaInfoData.RemainingDiscountNum == 0)
				{
					costText.text = gachaInfoData.CostValue.ToString();
				}
				else
				{
					costText.text = discountValue.ToString();
				}
			}
			else
			{
				costText.text = LocalizeTextManager.GetText(TextType.Gacha.CostTypeTikect);
			}
			// Paid-only gachas compare against paid stars alone. For example, with 50 paid and 100
			// free stars and a cost of 120, PaidOnly gives 50 < 120 and the not-enough color,
			// while other gachas use 150 and the default color.
			int sum = gachaInfoData.GachaType == GachaType.PaidOnly ? UserMaster.UserData.PaidStarValue : UserMaster.UserData.StarSum;
			if (gachaInfoData.CostType == CostType.Star)
			{
				// When a discount with uses left exists, the discounted price is checked;
				// otherwise CostValue is checked.
				if ((gachaInfoData.DiscountType == DiscountType.None || gachaInfoData.RemainingDiscountNum == 0) ? sum < gachaInfoData.CostValue : sum < gachaInfoData.DiscountValue)
				{
					costText.color = notEnoughStarColor;
				}
				else
				{
					costText.color = costColor;
				}
			}
			else
			{
				// Ticket costs are never marked as unaffordable.
				costText.color = costColor;
			}
		}

		/// <summary>
		/// Each click overwrites the manager's shared GachaInfoData before starting the draw, so
		/// the most recently clicked button decides what is drawn. The subscription ends with this
		/// object.
		/// </summary>
		private void Start()
		{
			// The scene joined the button to a draw of this button's gacha and count (the tutorial's own draw before the tutorial ends).
			gachaButton.OnClickAsObservable().Subscribe(_ => { SingletonMonoBehaviour<GachaManager>.Instance.GachaInfoData.Set(gachaInfoData); if (User.User.IsTutorialEnd) SingletonMonoBehaviour<GachaManager>.Instance.PlayGacha(); else SingletonMonoBehaviour<GachaManager>.Instance.PlayTutorialGacha(); }).AddTo(this);
		}

		private void OnDestroy()
		{
			gachaInfoData = null;
			itemImage = null;
		}
	}
}

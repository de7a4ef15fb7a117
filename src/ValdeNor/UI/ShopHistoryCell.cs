/*
 * Fills one row of the purchase history with a date, plus a localized title and content text
 * chosen by the acquisition type.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.LocalizeText;
using ValdeNor.User;

namespace ValdeNor.UI
{
	public class ShopHistoryCell : MonoBehaviour
	{
		[SerializeField]
		private Text dateTitleText = default;
		[SerializeField]
		private Text dateText = default;
		[SerializeField]
		private Text contentsText = default;

		/// <summary>
		/// 購入履歴のセルの初期化を行う
		/// </summary>
		/// <param name="date">獲得した日月時間テキスト</param>
		/// <param name="type">獲得タイプ</param>
		/// <param name="freeStarCount">獲得した無料の星のかけらの数</param>
		/// <param name="paidStarCount">獲得した有料の星のかけらの数</param>
		public void Initialize(string date, int type, int freeStarCount, int paidStarCount)
		{
			dateText.text = date;

			// Type 1 shows free stars acquired, type 2 a purchase, and type 3 a takeover; any
			// other type updates only the date and leaves the title and content as they were.
			if(type == 1)
			{
				dateTitleText.text = LocalizeTextManager.GetText(TextType.Shop.DateAndTimeOfAcquisition);
				contentsText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.ShopFreeStar), freeStarCount);
			}
			else if(type == 2)
			{
				dateTitleText.text = LocalizeTextManager.GetText(TextType.Shop.PurchaseDateAndTime);
				// A purchase that also granted free stars uses the combined format, with the paid
				// count first and then the free count.
				if(freeStarCount > 0)
				{
					contentsText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.ShopPaidStarAndFreeStar), paidStarCount, freeStarCount);
				}
				else
				{
					contentsText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.ShopPaidStar), paidStarCount);
				}
			}
			else if(type == 3)
			{
				dateTitleText.text = LocalizeTextManager.GetText(TextType.Shop.TakeoverDateAndTime);
				contentsText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.ShopTakeoverStar), freeStarCount);
			}
		}
	}
}

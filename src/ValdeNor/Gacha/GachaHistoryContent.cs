/*
 * Fills one row of the gacha history list. The title and date are copied as given, and each drawn
 * card becomes one localized line chosen by its card type. The text's height is then set to its
 * preferred height, so longer draws take more room.
 */
using ValdeNor.LocalizeText;
using VELBEVEX.Network;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Gacha
{
    public class GachaHistoryContent : MonoBehaviour
    {
        [SerializeField]
        private Text gachaTitleText = default;
        [SerializeField]
        private Text dateText = default;
        [SerializeField]
        private Text cardNameText = default;

        /// <summary>
        /// Lines are joined by newlines, with none after the last; for example, two cards give
        /// "line1\nline2". New and limit-over cards are formatted with rarity and name, and
        /// limit-up cards also with LimitBreakCount. Any other card type adds no text but still
        /// gets its newline, which leaves a blank line.
        /// </summary>
        public void Set(GachaHistory.ResponseBody.BasicData.GachaHistoryData data)
        {
            gachaTitleText.text = data.GachaTitle;
            dateText.text = data.Date;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.CardList.Length; i++)
            {
                if (data.CardList[i].CardType == (int)Card.CardType.New)
                {
                    sb.Append(string.Format(LocalizeTextManager.GetText(TextType.GachaHistory.NewCard), data.CardList[i].Rarity, data.CardList[i].CardName));
                }
                else if (data.CardList[i].CardType == (int)Card.CardType.Limit)
                {
                    sb.Append(string.Format(LocalizeTextManager.GetText(TextType.GachaHistory.LimitUpCard), data.CardList[i].Rarity, data.CardList[i].CardName, data.CardList[i].LimitBreakCount));
                }
                else if (data.CardList[i].CardType == (int)Card.CardType.LimitOver)
                {
                    sb.Append(string.Format(LocalizeTextManager.GetText(TextType.GachaHistory.LimitOverCard), data.CardList[i].Rarity, data.CardList[i].CardName));
                }
                if (i != data.CardList.Length - 1)
                {
                    sb.AppendLine();
                }
            }

            cardNameText.text = sb.ToString();
            // Width is kept; only the height follows preferredHeight of the text that was just
            // set.
            cardNameText.rectTransform.sizeDelta = new Vector2(cardNameText.rectTransform.sizeDelta.x, cardNameText.preferredHeight);
        }
    }
}

/*
 * Builds one rate panel for a single discharge condition. Set picks the caution text from the
 * condition type: 1 uses the normal text, with a paid-only variant for GachaType.PaidOnly, and any
 * other value uses the tens-bonus text. It sizes the caution to its text, then clones row
 * templates. Each rarity gets a row in rarityContentParent and, in cardContentParent, a rarity
 * header followed by one row per card. The templates are on only while cloning, so every clone
 * comes out active, and are hidden again afterwards.
 */
using static VELBEVEX.Network.GachaRate.ResponseBody;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class GachaRateContent : MonoBehaviour
    {

        [SerializeField]
        private GachaRateElement rarityContent = null;
        [SerializeField]
        private Transform rarityContentParent = null;

        [SerializeField]
        private GachaRateElement cardRarityContent = null;
        [SerializeField]
        private GachaRateElement cardContent = null;
        [SerializeField]
        private Transform cardContentParent = null;

        [SerializeField]
        private Text cautionText = null;


        /// <summary>
        /// データをセット
        /// </summary>
        /// <param name="data"></param>
        /// <param name="gachaType"></param>
        public void Set(BasicData.DischargeConditionsData data, ValdeNor.Gacha.GachaType gachaType)
        {
            if (data.ConditionsType == 1)
            {
                cautionText.text = gachaType == Gacha.GachaType.PaidOnly ? LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.GachaRate.NomalCautionPaidOnly)
                                                                         : LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.GachaRate.NomalCaution);
            }
            else
            {
                cautionText.text = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.GachaRate.TensBonusCaution);
            }
            // Only the height changes, set to the text's preferred height so a longer localized
            // caution is not cut off; the width is kept.
            cautionText.rectTransform.sizeDelta = new Vector2(cautionText.rectTransform.sizeDelta.x, cautionText.preferredHeight);

            //常駐のコンテンツが非表示の時、見た目に関係なく処理させたい
            rarityContent.gameObject.SetActive(true);
            cardRarityContent.gameObject.SetActive(true);
            cardContent.gameObject.SetActive(true);

            //レアリティを表示
            foreach (var rarityData in data.AppearanceProbabilityList)
            {
                // Rows come out in the order of AppearanceProbabilityList, so both parents list
                // rarities in the same order.
                CreateRarityContent(rarityData.Rarity, rarityData.Rate);
                //カード情報表示前の区切り文字を表示
                CreateCardRarityContent(rarityData.Rarity);

                //カードを表示
                foreach (var cardData in rarityData.CardList)
                {
                    CreateCardContent(cardData);
                }
            }

            // Templates go back off after cloning; clones made while they were on stay active.
            rarityContent.gameObject.SetActive(false);
            cardRarityContent.gameObject.SetActive(false);
            cardContent.gameObject.SetActive(false);
        }


        /// <summary>
        /// レアリティ表示用
        /// </summary>
        /// <param name="rarity"></param>
        /// <param name="rate"></param>
        private void CreateRarityContent(int rarity, string rate)
        {
            GachaRateElement c = GameObject.Instantiate<GachaRateElement>(rarityContent, rarityContentParent);
            // Rarity rows carry the rate string and no card name.
            c.Set(rarity, rate, string.Empty);
        }



        /// <summary>
        /// レアリティ表示用
        /// </summary>
        /// <param name="rarity"></param>
        private void CreateCardRarityContent(int rarity)
        {
            GachaRateElement c = GameObject.Instantiate<GachaRateElement>(cardRarityContent, cardContentParent);
            c.Set(rarity, string.Empty, string.Empty);
        }



        /// <summary>
        /// カードの内容をALL表示
        /// </summary>
        /// <param name="data"></param>
        private void CreateCardContent(BasicData.DischargeConditionsData.AppearanceProbabilityData.CardData data)
        {
            GachaRateElement c = GameObject.Instantiate<GachaRateElement>(cardContent, cardContentParent);
            // Card rows carry the card's rate, name and pickup type, which GachaRateElement.Set
            // turns into a text color.
            c.Set(5, data.Rate, data.CardName, data.PickupType);
        }
    }
}

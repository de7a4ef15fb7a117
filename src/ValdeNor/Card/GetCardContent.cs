/*
 * Shows one card obtained as a result. Set stores a copy of the GetCardInfo, displays the card
 * through CardSetting without a tap action and prepares the limit-break count sprite.
 * PlayCardInAnim, PlayReflectionAnim and LimitBreakOrItemConversion then reveal marks and start
 * animations and sounds. Set must run before them, because they read infoData, which is null until
 * then. GetCardInfo is the plain record describing the obtained card.
 */
using System.Collections;
using CRI.Adx2;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Card
{
    public class GetCardContent : MonoBehaviour
    {
        [SerializeField] private CardSetting cardIcon;
        [SerializeField] private GameObject cardReflection;
        [SerializeField] private GameObject limitBreak;
        [SerializeField] private Image limitBreakCount;
        [SerializeField] private GameObject itemConversion;
        [SerializeField] private GameObject newIcon;
        [SerializeField] private Animator anim;
        [SerializeField] private ParticleSystem effRere5;
        [SerializeField] private Sprite[] limitBreakCountSprites;

        private GetCardInfo infoData;
        public GetCardInfo InfoData { get { return infoData; } }

        private readonly int hashCardIn
            = Animator.StringToHash("UI_GetCardContent_In");
        private readonly int hashLimitBreak
            = Animator.StringToHash("UI_GachaResult_LimitBreakAnim");
        private readonly int hashLimitOver
            = Animator.StringToHash("UI_GachaResult_ItemConversion");

        public void Set(GetCardInfo data)
        {
            // The copy omits words, so AppearanceProductionWords in infoData is always empty.
            infoData = new GetCardInfo(data.CardID, data.CardType, data.Rarity, data.LimitNum);
            var cardData = CardManager.Instance.GetCardData(data.CardID);
            // No tap action is passed, so the card's button is switched off.
            cardIcon.SetCard(cardData);
            // The prefab held the marks hidden until the result shows them.
            newIcon.SetActive(false); limitBreak.SetActive(false); itemConversion.SetActive(false);

            // Only Limit needs setup here. The New and LimitOver marks are shown later by
            // PlayReflectionAnim and LimitBreakOrItemConversion.
            switch (data.CardType)
            {
                case CardType.New:
                    break;
                case CardType.Limit:
                    // LimitNum counts from 1, so a first limit break (1) uses sprite index 0. It
                    // must lie between 1 and the sprite count.
                    // The prefab held one count sprite a limit break (art: blank ones here).
                    if (limitBreakCountSprites.Length < data.LimitNum) System.Array.Resize(ref limitBreakCountSprites, data.LimitNum);
                    limitBreakCount.sprite = limitBreakCountSprites[data.LimitNum - 1];
                    break;
                case CardType.LimitOver:
                    break;
            }
        }

        public void PlayCardInAnim()
        {
            gameObject.SetActive(true);
            anim.Play(hashCardIn);
        }

        public void PlayReflectionAnim(bool isPlaySE = true)
        {
            if (infoData.CardType == CardType.New)
                newIcon.SetActive(true);

            // Rarity 4 gets the reflection only, while rarity 5 gets both the reflection and the
            // particle effect.
            if (infoData.Rarity >= 4)
            {
                cardReflection.SetActive(true);
                if (isPlaySE)
                    PlaySEReflection();
            }

            if (infoData.Rarity == 5)
            {
                effRere5.gameObject.SetActive(true);
            }
        }

        private void PlaySEReflection()
        {
            SoundManager.PlaySe("SE_GACHA_RESULT_WHITE");

        }
        /// <summary>
        /// A New card matches neither branch and gets no animation here.
        /// </summary>
        public void LimitBreakOrItemConversion(bool isPlaySE = true)
        {
            if (infoData.CardType == CardType.Limit)
            {
                limitBreak.SetActive(true);
                anim.Play(hashLimitBreak);
                if (isPlaySE)
                    StartCoroutine(PlaySELimitBreak());
            }
            else if (infoData.CardType == CardType.LimitOver)
            {
                itemConversion.SetActive(true);
                anim.Play(hashLimitOver);
            }
        }

        IEnumerator PlaySELimitBreak()
        {
            SoundManager.PlaySe("SE_GACHA_RESULT_SLIDE");
            // The slide and sparkle sounds play 0.15 seconds apart.
            yield return new WaitForSeconds(0.15f);
            SoundManager.PlaySe("SE_GACHA_RESULT_KIRA");
        }

        private void OnDestroy()
        {
            infoData = null;
        }
    }

    /// <summary>
    /// Plain mutable record; words defaults to an empty string.
    /// </summary>
    public class GetCardInfo
    {
        public GetCardInfo(int id, CardType cardType, int rarity, int limitNum, string words = "")
        {
            CardID = id;
            CardType = cardType;
            Rarity = rarity;
            LimitNum = limitNum;
            AppearanceProductionWords = words;
        }

        public int CardID { get; set; }
        public CardType CardType { get; set; }
        public int Rarity { get; set; }
        public int LimitNum { get; set; }
        public string AppearanceProductionWords { get; set; }
    }
}

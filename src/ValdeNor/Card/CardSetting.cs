/*
 * Drives one card image. SetCard takes a copy of a CardData, sets up the button, hides the image
 * and loads art for the configured size and the requested costume, then shows the result once a
 * sprite is ready. Small sizes use CardResourceData containers. The card's shared IllustData is
 * used when its costume matches the request; otherwise a privately held differentResourceData is
 * tried, and failing that CardManager loads one asynchronously. Large sizes cache one Sprite per
 * costume in this component. The ChangeCardIllust methods switch costume afterwards and stop
 * results from being written back to the shared cache.
 */
using VELBEVEX.AssetBundle;
using UnityEngine;
using UnityEngine.UI;
using System;
using ValdeNor.Team;

namespace ValdeNor.Card
{
    /// <summary>
    /// カード表示するオブジェクトにつけて設定するクラス
    /// </summary>
    public class CardSetting : MonoBehaviour
    {
        #region Variable

        [SerializeField]
        private Image cardImage;
        [SerializeField]
        private Button cardButton;
        [SerializeField]
        private CardSizeType cardSizeType;
        private CardResourceType cardResourceType;
        private bool isIllustChanged;
        private bool isTeamCardData;
        private Action<CardData> tapAction;
        /// <summary>
        /// Holds the costume opposite to the card's stored one. This component owns it and releases
        /// it in SetCard and OnDestroy.
        /// </summary>
        private CardResourceData differentResourceData;
        private Sprite illustSprite;
        private Sprite changedIllustSprite;
        /// <summary>
        /// When true, a loaded container is written back to CardManager or the current team so
        /// other displays can reuse it. SetCard sets it; both ChangeCardIllust methods and
        /// SetGachaCardIllust clear it.
        /// </summary>
        private bool isCacheCardData = true;

        #endregion

        #region Getter & Setter

        public bool IsIllustChanged { get { return isIllustChanged; } }
        public CardData CardData { get; private set; }

        #endregion

        #region Public Method

        public void SetCard(CardData cardData, Action<CardData> cardTapAction = null,
            bool isDisabledColor = false, bool isTeamCardData = false)
        {
            CardData = new CardData();
            CardData.SetCardData(cardData);
            isCacheCardData = true;
            if (differentResourceData != null)
                differentResourceData.Release();
            differentResourceData = null;
            illustSprite = null;
            changedIllustSprite = null;

            this.isTeamCardData = isTeamCardData;
            // LoadCardIllustData and OnFinishedLoad compare against the same flag chosen here.
            isIllustChanged = isTeamCardData ? CardData.IsTeamIllustChanged : CardData.IsIllustChanged;
            cardResourceType = CardManager.GetResourceType(cardSizeType);
            cardImage.color = Color.clear;
            if (cardTapAction != null)
            {
                cardButton.enabled = true;
                cardButton.interactable = true;
                tapAction = cardTapAction;
            }
            else
            {
                // With isDisabledColor the button stays enabled but not interactable, so its
                // disabled transition applies. Otherwise the Button component is switched off.
                if (isDisabledColor)
                    cardButton.interactable = false;
                else
                {
                    cardButton.enabled = false;
                    cardButton.interactable = false;
                }
                tapAction = null;
            }
            LoadCardIllustData();
        }

        /// <summary>
        /// 都度生成して重くならないようにCardManagerが持っているResourceDataを取得
        /// </summary>
        private void LoadCardIllustData()
        {
            if (cardResourceType == CardResourceType.Default)
            {
                if (CardData.IsCachedIllustData())
                {
                    // The cache holds the card's stored costume, so it is usable only when the
                    // requested costume equals that flag.
                    if ((!isTeamCardData && CardData.IsIllustChanged == isIllustChanged) ||
                        (isTeamCardData && CardData.IsTeamIllustChanged == isIllustChanged))
                    {
                        cardImage.sprite = CardData.IllustData.GetCardSprite(cardSizeType);
                        cardImage.color = Color.white;
                        return;
                    }
                }

                // Example: a card stored without the changed costume. ChangeCardIllust() requests
                // the changed one, the cache does not match and this container is empty, so a load
                // runs and OnFinishedLoad keeps the result here. Toggling back uses the cache, and
                // toggling again reuses this container without a new load.
                if (differentResourceData != null)
                {
                    if ((!isTeamCardData && CardData.IsIllustChanged != isIllustChanged) ||
                        (isTeamCardData && CardData.IsTeamIllustChanged != isIllustChanged))
                    {
                        cardImage.sprite = differentResourceData.GetCardSprite(cardSizeType);
                        cardImage.color = Color.white;
                        return;
                    }
                }

                CardManager.Instance.GetCardResourceData(
                    CardData.CardID, cardResourceType, isIllustChanged, OnFinishedLoad);
            }
            else if (cardResourceType == CardResourceType.Large)
            {
                // SetCard clears both per-costume sprites, so they never carry over to another
                // card.
                if (isIllustChanged && changedIllustSprite != null)
                {
                    OnFinishedLoad(changedIllustSprite);
                }
                else if (!isIllustChanged && illustSprite != null)
                {
                    OnFinishedLoad(illustSprite);
                }
                else
                {
                    CardManager.Instance.GetLargeCardData(
                        CardData.CardID, cardResourceType, isIllustChanged, OnFinishedLoad);
                }
            }
        }

        private void Awake()
        {
            // Registered once for the component's lifetime; SetCard only swaps tapAction.
            cardButton.onClick.AddListener(OnClickCard);
        }

        private void OnClickCard()
        {
            if (tapAction != null)
            {
                tapAction.Invoke(CardData);
            }
        }

        private void OnFinishedLoad(CardResourceData data)
        {
            if (data == null)
            {
                Debug.LogError("カードリソースを取得できませんでした" + CardData.CardID);
                cardImage.sprite = null;
                cardImage.color = Color.white;
                return;
            }

            // When CardData came from CardManager.GetCardData, it shares the master card's
            // IllustData, so writing to the master also fills this copy's cache.
            if (isCacheCardData)
            {
                if (isTeamCardData)
                    TeamManager.Instance.CurrentTeam.SetCardIllustData(CardData.CardID, data);
                else
                    CardManager.Instance.SetCardIllustData(CardData.CardID, data);
            }
            // キャッシュしないか、違うならリソースデータを持って置く
            else
            {
                // Only the opposite costume is kept locally. A result that matches the stored
                // costume is shown once and not kept.
                if ((!isTeamCardData && CardData.IsIllustChanged != isIllustChanged) ||
                    (isTeamCardData && CardData.IsTeamIllustChanged != isIllustChanged))
                {
                    differentResourceData = data;
                }
            }

            cardImage.sprite = data.GetCardSprite(cardSizeType);
            cardImage.color = Color.white;
        }

        /// <summary>
        /// A null sprite is handled like a failed container load: logged, then shown as a visible
        /// image with no sprite.
        /// </summary>
        private void OnFinishedLoad(Sprite sprite)
        {
            if (sprite == null)
            {
                Debug.LogErrorFormat("can not load sprite");
                cardImage.sprite = null;
                cardImage.color = Color.white;
                return;
            }

            // 衣装変更の有無でキャッシュ
            if (isIllustChanged)
                changedIllustSprite = sprite;
            else
                illustSprite = sprite;
            cardImage.sprite = sprite;
            cardImage.color = Color.white;
        }

        /// <summary>
        /// Needs SetCard to have run first. Caching is turned off so the opposite costume never
        /// overwrites the shared cache.
        /// </summary>
        public void ChangeCardIllust()
        {
            isIllustChanged = !isIllustChanged;
            isCacheCardData = false;
            cardImage.color = Color.clear;
            LoadCardIllustData();
        }

        /// <summary>
        /// Keeps the button, the tap action, the team flag and any differentResourceData from
        /// earlier calls.
        /// </summary>
        public void ChangeCardIllust(CardData cardData, bool isChanged)
        {
            CardData = new CardData();
            CardData.SetCardData(cardData);
            isCacheCardData = false;

            isIllustChanged = isChanged;
            cardResourceType = CardManager.GetResourceType(cardSizeType);
            cardImage.color = Color.clear;
            LoadCardIllustData();
        }

        /// <summary>
        /// Handles only Default sizes. The cache is used and filled only for the unchanged costume;
        /// a changed costume is always loaded and never kept.
        /// </summary>
        public void SetGachaCardIllust(CardData cardData, bool isChanged, Action<CardData> cardTapAction = null)
        {
            CardData = new CardData();
            CardData.SetCardData(cardData);
            isIllustChanged = isChanged;
            isCacheCardData = false;
            cardResourceType = CardManager.GetResourceType(cardSizeType);
            cardImage.color = Color.clear;
            if (cardTapAction != null)
            {
                cardButton.enabled = true;
                cardButton.interactable = true;
                tapAction = cardTapAction;
            }
            else
            {
                cardButton.enabled = false;
                cardButton.interactable = false;
                tapAction = null;
            }

            if (cardResourceType == CardResourceType.Default)
            {
                if (CardData.IsCachedIllustData() && isIllustChanged == false)
                {
                    cardImage.sprite = CardData.IllustData.GetCardSprite(cardSizeType);
                    cardImage.color = Color.white;
                }
                else
                {
                    CardManager.Instance.GetCardResourceData(cardData.CardID, cardResourceType, isIllustChanged,
                        (data) =>
                        {
                            if (data == null)
                            {
                                Debug.LogError("カードリソースを取得できませんでした" + cardData.CardID);
                                cardImage.sprite = null;
                                cardImage.color = Color.white;
                                return;
                            }

                            if (isIllustChanged == false)
                                CardData.SetIllustData(data);
                            cardImage.sprite = data.GetCardSprite(cardSizeType);
                            cardImage.color = Color.white;
                        });
                }
            }
        }

        #endregion

        /// <summary>
        /// Releases only differentResourceData, which this component owns, and leaves the shared
        /// IllustData to its other holders.
        /// </summary>
        private void OnDestroy()
        {
            CardData = null;
            tapAction = null;
            if (cardImage != null) cardImage.sprite = null;
            illustSprite = null;
            changedIllustSprite = null;
            if (differentResourceData != null)
                differentResourceData.Release();
            differentResourceData = null;
        }
    }
}

/*
 * Lists one character's cards at a time, the character chosen by spinning a circular scroll of
 * every CharacterID, either to browse cards and open their details or, in select mode, to put a
 * card into the current team slot. Init reads the mode from the scene data, loads the saved sort
 * and builds the list. Each time the scroll settles, CreateCardInfoContent destroys and rebuilds
 * the card items and CardListSort reorders them. cardInfoList holds the live items in display
 * order and is shared by sorting, the detail-view switch and card taps. In select mode,
 * selectCardID and the decide button's interactable flag together record the player's choice.
 */
using CommonEnums;
using ValdeNor.Card;
using ValdeNor.Team;
using ValdeNor.UI;
using VELBEVEX;
using System.Collections.Generic;
using System.Linq;
using ValdeNor.Character;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using SceneManage.Scene;
using UnityEngine.EventSystems;
using VELBEVEX.Network;
using CRI.Adx2;
using ValdeNor.LocalizeText;
using ValdeNor.SaveData;

namespace ValdeNor.Menu
{
    public class CardList : MenuChildScene
    {
        [SerializeField]
        private CircularScroll circularScroll;
        [SerializeField]
        private Button sortButton;
        [SerializeField]
        private Button cardInfoButton;
        [SerializeField]
        private Text cardNumText;
        [SerializeField]
        private Text sortText;
        [SerializeField]
        private Text cardInfoText;
        [SerializeField]
        private CardListSortPopup cardListSortPopupPrefab;
        [SerializeField]
        private GameObject cardInfoContent;
        [SerializeField]
        private RectTransform cardInfoParent;
        [SerializeField]
        private Scrollbar scrollbar;
        [SerializeField]
        private Button decideButton;
        [SerializeField]
        private GameObject desideButtonArea;

        /// <summary>
        /// Every CharacterID value in enum order; a scroll item's index maps straight into this
        /// array.
        /// </summary>
        private CharacterID[] characterIDs;

        private CharacterID currentCharacterID = CharacterID.Sora;

        /// <summary>
        /// The card items now shown, kept in the same order as their sibling positions after each
        /// sort.
        /// </summary>
        private List<CardInfoSetting> cardInfoList = new List<CardInfoSetting>();

        /// <summary>
        /// Which of the four detail views each card shows; it starts at the enum's zero value and
        /// cycles in ChangeCardInfomation.
        /// </summary>
        private DisplayInformation cardInformation;

        private CardListType cardListType;

        /// <summary>
		/// 現在選択しているCardID
		/// </summary>
		private int selectCardID;

        private CardListSortOptions sortOptions;

        /// <summary>
        /// Localized labels indexed by (int)cardInformation, so their order must follow the
        /// DisplayInformation values.
        /// </summary>
        private string[] displayInformationtexts;

        /// <summary>
        /// 初期化: the characters in the circular scroll, the saved sort, and the cards of the
        /// character the team slot or CharacterManager names
        /// </summary>
        public override void Init(System.Action initEndEvent = null)
        {
            // Any scene data other than CardListData opens the plain browsing list.
            cardListType = SceneData is CardListData ? ((CardListData)SceneData).CardListType : CardListType.CardList;
            currentCharacterID = CharacterManager.Instance.CardListCharaID;
            characterIDs = (CharacterID[])System.Enum.GetValues(typeof(CharacterID));
            sortOptions = JsonSaveData<CardListSaveData>.Load().Sort;
            displayInformationtexts = new[] { TextType.CardList.DisplayInformationParameter, TextType.CardList.DisplayInformationLimit, TextType.CardList.DisplayInformationSkillTree, TextType.CardList.DisplayInformationCenterSkill }.Select(t => LocalizeTextManager.GetText(t)).ToArray();
            // cardInformation still holds its default here, so the first of the four labels is
            // shown.
            cardInfoText.text = displayInformationtexts[(int)cardInformation];
            // The decide area appears only in select mode, and the button stays disabled until a
            // card is tapped.
            desideButtonArea.SetActive(cardListType == CardListType.CardSelect);
            decideButton.interactable = false;
            // When the scroll settles, the centred item's character becomes current and the card
            // list is rebuilt for it.
            circularScroll.OnCompleteSequence = items =>
            {
                currentCharacterID = circularScroll.TargetItem.GetComponent<CardListCharacterSetting>().CharacterID;
                CreateCardInfoContent();
            };
            sortButton.OnClickAsObservable().Subscribe(_ => OnClickSort()).AddTo(this);
            cardInfoButton.OnClickAsObservable().Subscribe(_ => ChangeCardInfomation()).AddTo(this);
            decideButton.OnClickAsObservable().Subscribe(_ => OnClickDecide()).AddTo(this);
            CreateCardInfoContent();
            // One scroll item per character, filled by SetCharacterItem, starting on the current
            // character's index.
            circularScroll.Initialize(characterIDs.Length, SetCharacterItem, System.Array.IndexOf(characterIDs, currentCharacterID));
            base.Init(initEndEvent);
        }

        /// <summary>並べ替えポップアップ: the chosen sort is saved and applied</summary>
        private void OnClickSort()
        {
            // Save data is loaded again so the popup starts from the stored sort and the decided
            // one is written back to it.
            var saveData = JsonSaveData<CardListSaveData>.Load();
            var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(cardListSortPopupPrefab);
            ((CardListSortPopup)popup.Popup).Initialize(saveData).Open().Subscribe(sort =>
            {
                // The field and the save data both take the new value before resorting; a cancel
                // emits no value, so only the completion handler runs and destroys the popup.
                saveData.Sort = sortOptions = sort;
                saveData.Save();
                CardListSort();
            }, () => Destroy(popup.gameObject)).AddTo(this);
        }

        /// <summary>選んだカードをチームの枠にセットして戻る</summary>
        private void OnClickDecide()
        {
            var team = TeamManager.Instance.CurrentTeam;
            // The slot index is sent plus one, together with the chosen card; only when the
            // response arrives is the team's dancer list replaced and the previous scene restored.
            new TeamMember(TeamManager.Instance.CurrentTeamID, team.SelectDancerIndex + 1, selectCardID).OnRequestAsObservable().Subscribe(nwData =>
            {
                team.ChangeTeamData(nwData.ResponseData.TeamDancerList);
                PrevScene();
            }).AddTo(this);
        }

        private void SetCharacterItem(Transform trans, int index)
        {
            var item = trans.GetComponent<CardListCharacterSetting>();
            item.SetCharacter(characterIDs[index]);
        }

        /// <summary>
        /// Rebuilds the list for currentCharacterID: old items are destroyed, one item is made per
        /// card, the count label and scrollbar are reset, then the saved sort is applied.
        /// </summary>
        private void CreateCardInfoContent()
        {
            // カードの除去
            ClearCardInfoContent();
            // 生成するカードデータ取得
            var cardData = CardManager.Instance.GetCharacterCardDatas(currentCharacterID);
            // This local names the card already in the selected team slot, apart from the
            // selectCardID field; it stays -1 in browse mode so no card matches.
            int selectCardID = -1;
            // 選択画面なら 現在装備中のカードを渡してあげる
            if (cardListType == CardListType.CardSelect)
            {
                selectCardID = TeamManager.Instance.CurrentTeam.DancerDataList[TeamManager.Instance.CurrentTeam.SelectDancerIndex].CardID;
            }
            // カードのリスト項目の生成
            for (int i = 0; i < cardData.Length; i++)
            {
                CreateCardInfoItem(i, cardData[i], cardData[i].CardID == selectCardID);
            }
            cardNumText.text = this.cardInfoList.Count.ToString();
            // スクロールバーを最上部へ持っていく
            scrollbar.value = 0;

            CardListSort();
        }

        /// <summary>
        /// Each item is a copy of the template object; the card already in the slot gets no click
        /// handler and a team mark, while every other card gets OnClickCard.
        /// </summary>
        private void CreateCardInfoItem(int index, CardData cardData, bool isSelectCard)
        {
            GameObject go = Instantiate(cardInfoContent, cardInfoParent);
            go.SetActive(true);
            var setting = go.GetComponent<CardInfoSetting>();

            if (isSelectCard)
            {
                // 選択中のカードだったら、登録のみ
                setting.SetCardData(cardData, null, cardInformation, true, index);
                setting.ChangeTeamingMark(true);
            }
            else
            {
                setting.SetCardData(cardData, OnClickCard, cardInformation, false, index);
            }

            // After a rebuild the player's earlier choice is marked again when its card reappears,
            // but only once a choice exists, which the enabled decide button signals.
            if (this.decideButton.interactable && cardData.CardID == this.selectCardID)
            {
                setting.ChangeSelectMark(true);
            }
            this.cardInfoList.Add(setting);
        }

        private void OnClickCard(CardData cardData)
        {
            // Taps are ignored while the character scroll is still moving.
            if (this.circularScroll.IsMove)
            {
                return;
            }
            SoundManager.PlaySe("SE_SYS_MOTSU");
            // カード詳細へ
            if (this.cardListType == CardListType.CardList)
            {
                CardDetailsData cardDetailsData = new CardDetailsData(cardData.CardID, Scenes.CardDetails);

                ChangeChildScene(Scenes.CardDetails, cardDetailsData);
            }
            else
            {
                // In select mode the mark moves from the previous choice to this card; the
                // previous choice may be missing when the list now shows another character.
                if (this.decideButton.interactable)
                {
                    // 選択中のリストだったらそのフラグを消す
                    var currentSelectCardInfo = this.cardInfoList.Find(data => data.CardData.CardID == this.selectCardID);
                    if (currentSelectCardInfo != null)
                    {
                        currentSelectCardInfo.ChangeSelectMark(false);
                    }
                }

                this.cardInfoList.Find(data => data.CardData.CardID == cardData.CardID).ChangeSelectMark(true);

                // Recording the id and enabling the button lets CreateCardInfoItem restore the
                // mark and OnClickDecide send this card.
                this.selectCardID = cardData.CardID;
                this.decideButton.interactable = true;
            }
        }

        /// <summary>
        /// カード情報リストの全項目削除
        /// </summary>
        private void ClearCardInfoContent()
        {
            // Each item's GameObject is destroyed before the references are dropped; an empty list
            // is left as it is.
            if (this.cardInfoList.Count > 0)
            {
                foreach (var item in this.cardInfoList)
                {
                    Destroy(item.gameObject);
                }
                this.cardInfoList.Clear();
            }
        }

        /// <summary>
        /// カードの表示情報の変更
        /// </summary>
        private void ChangeCardInfomation()
        {
            // Steps through four views and wraps, so 3 becomes 4 and then 0; every item and the
            // label then switch to the new view.
            int copyCardInformation = (int)this.cardInformation;
            copyCardInformation++;
            if (copyCardInformation >= 4) { copyCardInformation = 0; }
            this.cardInformation = (DisplayInformation)copyCardInformation;

            for (int i = 0; i < this.cardInfoList.Count; i++)
            {
                this.cardInfoList[i].SetDisplayInformation(this.cardInformation);
            }
            this.cardInfoText.text = this.displayInformationtexts[(int)this.cardInformation];
        }

        /// <summary>
        /// カードリストの並べ替え
        /// </summary>
        private void CardListSort()
        {
            // With no items there is nothing to sort, and the sort label keeps its old text.
            if (this.cardInfoList.Count == 0) { return; }

            // The saved option picks the comparer and its label; an unmatched option leaves both
            // order and label as they were.
            switch (this.sortOptions)
            {
                case CardListSortOptions.ObtainedNew:
                    // 取得の新しい順
                    this.cardInfoList.Sort((a, b) => { return a.ObtainedNewIndex - b.ObtainedNewIndex; });
                    this.sortText.text = LocalizeTextManager.GetText(TextType.CardList.SortObtainedNew);
                    break;
                case CardListSortOptions.ObtainedOld:
                    // 取得の古い順
                    this.cardInfoList.Sort((a, b) => { return b.ObtainedNewIndex - a.ObtainedNewIndex; });
                    this.sortText.text = LocalizeTextManager.GetText(TextType.CardList.SortObtainedOld);
                    break;
                case CardListSortOptions.HighRarity:
                    // レアリティが高い順
                    this.cardInfoList.Sort((a, b) => {
                        // Descending rarity with ties broken by descending CardID; for rarities 5
                        // and 3, b - a = -2, so the rarity-5 card comes first.
                        var rarityValue = b.CardData.Rarity - a.CardData.Rarity;
                        return rarityValue != 0 ? rarityValue : b.CardData.CardID - a.CardData.CardID;
                    });
                    this.sortText.text = LocalizeTextManager.GetText(TextType.CardList.SortRarityHigh);
                    break;
                case CardListSortOptions.LowRarity:
                    // レアリティが低い順
                    this.cardInfoList.Sort((a, b) => {
                        var rarityValue = a.CardData.Rarity - b.CardData.Rarity;
                        return rarityValue != 0 ? rarityValue : a.CardData.CardID - b.CardData.CardID;
                    });
                    this.sortText.text = LocalizeTextManager.GetText(TextType.CardList.SortRarityLow);
                    break;
                case CardListSortOptions.HighParameter:
                    // 総合値が高い順
                    this.cardInfoList.Sort((a, b) => {
                        // Same pattern as rarity, using the summed parameters from GetAllParams.
                        var parameter = b.CardData.GetAllParams() - a.CardData.GetAllParams();
                        return parameter != 0 ? parameter : b.CardData.CardID - a.CardData.CardID;
                    });
                    this.sortText.text = LocalizeTextManager.GetText(TextType.CardList.SortOverallValueHigh);
                    break;
                case CardListSortOptions.LowParameter:
                    // 総合値が低い順
                    this.cardInfoList.Sort((a, b) => {
                        var parameter = a.CardData.GetAllParams() - b.CardData.GetAllParams();
                        return parameter != 0 ? parameter : a.CardData.CardID - b.CardData.CardID;
                    });
                    this.sortText.text = LocalizeTextManager.GetText(TextType.CardList.SortOverallValueLow);
                    break;
                default:
                    break;
            }

            // Sibling order drives the on-screen layout, so each item is moved to its index in the
            // sorted list.
            for (int i = 0; i < this.cardInfoList.Count; i++)
            {
                this.cardInfoList[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Destroys any remaining items when the screen is torn down and drops the list.
        /// </summary>
        private void OnDestroy()
        {
            this.ClearCardInfoContent();
            this.cardInfoList = null;
        }
    }
}

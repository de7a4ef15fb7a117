/*
 * Runs the story select footer. In card-story mode it shows the sort toggles and reports a newly
 * chosen sort type. In soul-link mode it fills a circular scroll with every character except the
 * selected one and reports the partner centered when scrolling stops. InitSet must run first to
 * store both callbacks and align the toggles with StoryManager's stored sort type, and
 * SetScenarioContent then chooses the mode. The target partner is shared with StoryManager: setup
 * reads it and replaces it when it equals the selected character, while later scroll results
 * update only this controller's copy.
 */
using UnityEngine;
using System;
using System.Linq;
using ValdeNor.UI;
using UnityEngine.UI;
using UniRx;
using CommonEnums;
using ValdeNor.Character;
using ValdeNor.LocalizeText;

namespace ValdeNor.Story
{
    public class StorySelectFooterController : MonoBehaviour
    {
        /// <summary>
        /// カードストーリー　タブ
        /// </summary>
        [SerializeField]
        private GameObject tabObj;

        /// <summary>
        /// 魂の絆　選択対象表示
        /// </summary>
        [SerializeField]
        private GameObject footerObj;

        /// <summary>
        /// 魂の絆　キャラクター選択スクロール
        /// </summary>
        [SerializeField]
        private CircularScroll characterScroll;
        /// <summary>
        /// 並べ替えボタン
        /// </summary>
        [SerializeField]
        private ToggleContent[] cardToggles;

        /// <summary>
        /// 魂の絆　キャラクター選択決定時
        /// </summary>
        private Action<int> selectCharacterAction;

        /// <summary>
        /// カード並べ替え
        /// </summary>
        private Action<CardStorySortType> selectCardSortTypeAction;

        /// <summary>
        /// 表示キャラクターIDリスト
        /// </summary>
        private int[] characterIDs;

        /// <summary>
        /// 表示中キャラクター番目
        /// </summary>
        private int selectID = 1;

        /// <summary>
        /// 対象キャラクターID
        /// </summary>
        private int targetCharacterID = 1;
        /// <summary>
        /// 対象キャラクターID
        /// </summary>
        public int TargetCharacterID
        {
            get
            {
                return targetCharacterID;
            }
        }

        private int currentCharaIndex = 0;

        private CardStorySortType sortType;

        private void Start()
        {
            for (int i = 0; i < cardToggles.Length; i++)
            {
                // Each subscription captures its own copy of the loop index, so the lambda reads
                // the toggle it was attached to. AddTo disposes the subscription together with
                // this component.
                int _i = i;
                cardToggles[_i].OnValueChangedAsObservable()
                    .Subscribe(isOn =>
                    {
                        CardStorySortType tab = (CardStorySortType)cardToggles[_i].ToggleID;
                        // Fires only when a toggle turns on with a type different from the current
                        // one. This ignores the previous toggle turning off and re-selecting the
                        // active sort, and it reports nothing until InitSet has stored a callback.
                        if (selectCardSortTypeAction != null && isOn && sortType != tab)
                        {
                            sortType = tab;
                            selectCardSortTypeAction.Invoke(sortType);
                        }
                    })
                    .AddTo(this);
            }
        }
        /// <summary>
        /// 状態を初期化
        /// </summary>
        public void InitSet(Action<int> selectCharaAction, Action<CardStorySortType> cardSortAction)
        {
            // The caution text is re-read from the localized table on every call.
            InitToggles();
            selectCharacterAction = selectCharaAction;
            selectCardSortTypeAction = cardSortAction;
            soulLinkLevelCautionText.text = LocalizeTextManager.GetText(TextType.StorySelect.SoulLinkLevelCaution);
        }

        private void InitToggles()
        {
            // The scene held one sort toggle a CardStorySortType (All, Three, four, five, ToggleID = its value).
            if (cardToggles.Length == 0)
            {
                // Toggles created here are parented under tabObj, so they show and hide with the
                // card tab.
                cardToggles = new[] { CardStorySortType.All, CardStorySortType.Three, CardStorySortType.four, CardStorySortType.five }.Select(type => { var toggle = new GameObject("cardToggle" + (int)type).AddComponent<ToggleContent>(); toggle.transform.SetParent(tabObj.transform, false); toggle.Set((int)type); return toggle; }).ToArray();
            }
            // sortType is copied from StoryManager before the matching toggle is switched on. The
            // change handler then sees no difference and does not report the restored sort as a
            // new choice.
            sortType = StoryManager.Instance.CardSortType;
            // Maps the stored sort type to a toggle slot: All uses slot 0, any other value uses
            // its enum value minus 2 as the slot.
            int cardSortTypeIndex = sortType == CardStorySortType.All ? 0 : (int)sortType - 2;
            cardToggles[cardSortTypeIndex].SetIsOn();
        }

        /// <summary>
        /// カード・ストーリー表示切替
        /// </summary>
        /// <param name="optionType"></param>
        /// <param name="selectID"></param>
        public void SetScenarioContent(StoryOptionType optionType, int selectID)
        {
            // Both objects are hidden first, so only the chosen mode's object becomes visible. Any
            // other option type leaves both hidden.
            tabObj.SetActive(false);
            footerObj.SetActive(false);

            // Stored before InitCharacter because it is excluded from the partner list and is the
            // first character in every soul link lookup.
            this.selectID = selectID;
            switch (optionType)
            {
                case StoryOptionType.SoulLinkScenario:
                    footerObj.SetActive(true);
                    InitCharacter();
                    break;

                case StoryOptionType.CardScenario:
                    tabObj.SetActive(true);
                    break;
            }
        }
        [SerializeField]
        private Text soulLinkLevelCautionText;

        private void InitCharacter()
        {
            CommonEnums.CharacterID[] characterIDS = CommonEnums.CommonEnums.CharacterIDs;
            // Sized one less than the character count because the loop skips the entry equal to
            // selectID. For example, if the first five IDs are 1 to 5 and selectID is 3, the array
            // becomes {1,2,4,5}.
            characterIDs = new int[CharacterManager.Instance.GetCharacterCount() - 1];

            int setCount = 0;
            for (int i = 0; i < CharacterManager.Instance.GetCharacterCount(); i++)
            {
                if ((int)characterIDS[i] != selectID)
                {
                    characterIDs[setCount] = (int)characterIDS[i];
                    setCount++;
                }
            }

            // A character cannot be its own partner. If the stored target equals the selected
            // character, it is replaced in StoryManager by the entry at currentCharaIndex, which
            // is 0 on first use and otherwise the last scrolled position.
            if (StoryManager.Instance.TargetCharacterID == selectID)
            {
                StoryManager.Instance.TargetCharacterID = characterIDs[currentCharaIndex];
            }

            targetCharacterID = StoryManager.Instance.TargetCharacterID;
            // Finds the target's position to use as the scroll's starting item. If the target is
            // not in the list, currentCharaIndex keeps its previous value.
            for (int i = 0; i < characterIDs.Length; i++)
            {
                if (characterIDs[i] == targetCharacterID)
                {
                    currentCharaIndex = i;
                }
            }

            characterScroll.Clear();
            // SetCharacterItem fills each scroll item, receiving an index into characterIDs.
            characterScroll.Initialize(characterIDs.Length, SetCharacterItem, currentCharaIndex);
            // When the scroll settles, the centered item's stored ID and index become the new
            // target and position, and the callback is told the partner's ID. StoryManager is not
            // updated here.
            characterScroll.OnCompleteSequence = (items) =>
            {
                StorySelectCharacterContent story = characterScroll.TargetItem.GetComponent<StorySelectCharacterContent>();
                targetCharacterID = story.CharacterID;
                currentCharaIndex = story.Index;

                if (selectCharacterAction != null)
                {
                    selectCharacterAction.Invoke(targetCharacterID);
                }
            };
        }

        /// <summary>
        /// キャラクターアイテム設定
        /// </summary>
        private void SetCharacterItem(Transform trans, int index)
        {
            var story = trans.GetComponent<StorySelectCharacterContent>();
            // Soul link data is looked up with the pair in each order: the selected character
            // toward the partner, and the partner toward the selected character.
            SoulLinkData soulLinkData = CharacterManager.Instance.GetSoulLink((CharacterID)selectID, (CharacterID)characterIDs[index]);
            SoulLinkData oppositeLinkData = CharacterManager.Instance.GetSoulLink((CharacterID)characterIDs[index], (CharacterID)selectID);
            
            
            // The shown level is the sum of both directions. For example, levels 2 and 3 display
            // as 5.
            int loveLevel = soulLinkData.Level + oppositeLinkData.Level;
            var notice = StoryManager.Instance.IsSoulLinkCharacterNotice(selectID, characterIDs[index]);
            story.SetCharacter(characterIDs[index], index, loveLevel, notice);
        }

        private void OnDestroy()
        {
            // Drops the callbacks so the destroyed footer holds no references to its owner's
            // handlers.
            selectCharacterAction = null;
            selectCardSortTypeAction = null;
        }
    }

}

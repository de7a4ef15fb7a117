/*
 * Builds the story-select screen's panels: the chapter, character and event lists, the scenario
 * list for one selection, and the still gallery. Each list is rebuilt from StoryManager data by
 * cloning a hidden template item, wiring its click stream to the parent StorySelect and hiding the
 * template again. Init must run first, since it locates StorySelect, hooks the tabs and registers
 * the footer callbacks that every later step relies on. The card-rarity filter and soul-link
 * target live on StoryManager, so they survive list rebuilds and are reapplied to the scenario
 * items. ConfirmStory returns a one-shot observable that reports the player's choice from a
 * dialog.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.Scenario;
using ValdeNor.LocalizeText;
using ValdeNor.UI;
using ValdeNor.User;
using ValdeNor.Card;
using ValdeNor.Character;

namespace ValdeNor.Story
{
    public class StoryView : MonoBehaviour
    {
        /// <summary>
        /// Serialized, but Init overwrites it with the StorySelect found above this object, so
        /// whatever the inspector holds is replaced.
        /// </summary>
        [SerializeField] private StorySelect story = null;
        [SerializeField] private Text commentaryText = null;
        [SerializeField] private GameObject selectListObj = null;
        [SerializeField] private GameObject scenarioListObj = null;
        /// <summary>
        /// These four items are templates kept inactive; list builders switch one on only while
        /// cloning so that the copies start active, then switch it off again.
        /// </summary>
        [SerializeField] private StoryItem chapterContent = null;
        [SerializeField] private StoryItem characterContent = null;
        [SerializeField] private StoryItem eventContent = null;
        [SerializeField] private StoryItem scenarioContent = null;
        /// <summary>
        /// Receives the chapter, character and event clones; the scenario clones go under
        /// scenarioContentParent instead.
        /// </summary>
        [SerializeField] private RectTransform selectContentParent = null;
        [SerializeField] private RectTransform scenarioContentParent = null;
        /// <summary>
        /// Parent of the single header item that shows the chapter, character or event currently
        /// opened in the scenario list.
        /// </summary>
        [SerializeField] private Transform scenarioSelectStoryItemParent = null;
        [SerializeField] private GameObject stillListObj = null;
        [SerializeField] private GameObject notStillObj = null;
        [SerializeField] private Transform stillContentParent = null;
        /// <summary>
        /// Template for gallery thumbnails, while selectStill below is the one enlarged view that a
        /// thumbnail tap fills in and shows.
        /// </summary>
        [SerializeField] private StillContent stillContent = null;
        [SerializeField] private StillContent selectStill = null;
        /// <summary>
        /// Tab i stands for the StoryOptionType whose value is i + 1; OnTabs and the generated tabs
        /// in Init both rely on this offset.
        /// </summary>
        [SerializeField] private ToggleContent[] tabs = null;
        [SerializeField] private StorySelectFooterController footer = null;
        /// <summary>
        /// Its bottom anchor is moved by SetScenarioScrollView to leave room for the footer.
        /// </summary>
        [SerializeField] private RectTransform scenarioScrollView = null;

        /// <summary>
        /// Clones owned by this view; each Create method destroys the previous ones before filling
        /// the list again, and OnDestroy destroys whatever is left.
        /// </summary>
        private List<StoryItem> selectStoryItemList = new List<StoryItem>();
        private List<StoryItem> scenarioStoryItemList = new List<StoryItem>();
        /// <summary>
        /// Header clone for the scenario list; replaced on every CreateScenarioList call.
        /// </summary>
        private StoryItem scenarioSelectStoryItem = null;
        private List<StillContent> stillContentList = new List<StillContent>();

        public void Init()
        {
            // Every panel and template starts hidden; ChangeShowOptionType later shows the panel
            // for the chosen type.
            selectListObj.SetActive(false);
            scenarioListObj.SetActive(false);
            chapterContent.gameObject.SetActive(false);
            characterContent.gameObject.SetActive(false);
            eventContent.gameObject.SetActive(false);
            scenarioContent.gameObject.SetActive(false);
            stillListObj.SetActive(false);
            notStillObj.SetActive(false);
            stillContent.gameObject.SetActive(false);
            selectStill.gameObject.SetActive(false);

            // The scene held the screen's StorySelect and one tab a list type (MainStoryChapter to Still, ToggleID = its value).
            story = transform.parent.GetComponentInParent<StorySelect>();
            // When no tabs are assigned, one ToggleContent is created for each value from 1
            // through Still and parented here, so the index-to-type offset still holds.
            if (tabs.Length == 0)
            {
                tabs = Enumerable.Range(1, (int)StoryOptionType.Still).Select(id => { var tab = new GameObject("tab" + id).AddComponent<ToggleContent>(); tab.transform.SetParent(transform, false); tab.Set(id); return tab; }).ToArray();
            }

            for (int i = 0; i < tabs.Length; i++)
            {
                // A copy of the loop index, so each closure keeps its own value rather than
                // sharing the loop variable, which would be tabs.Length by the time a tab fires.
                int ii = i;
                // Only the toggle turning on is forwarded; without the filter, the tab being
                // switched off would also call OnTabChanged with its own ID.
                tabs[ii].OnValueChangedAsObservable().Where(isOn => isOn).Subscribe(_ =>
                {
                    story.OnTabChanged(tabs[ii].ToggleID);
                }).AddTo(this);
            }

            // Tapping the enlarged still closes it again.
            selectStill.StillButtonOnClick().Subscribe(_ =>
            {
                selectStill.gameObject.SetActive(false);
            }).AddTo(this);

            // The footer calls back into this view when the player picks a soul-link target or a
            // card rarity filter.
            footer.InitSet(OnTargetCharacterSelected, OnCardStorySortSelected);
        }

        /// <summary>
        /// Rebuilds the main-story chapter list. Each chapter is marked by combining the states of
        /// its scenarios, and a tap either opens the chapter through StorySelect or, for a locked
        /// chapter, shows the unlock condition.
        /// </summary>
        public void CreateChapterList()
        {
            for (int i = 0; i < selectStoryItemList.Count; i++)
            {
                Destroy(selectStoryItemList[i].gameObject);
            }
            selectStoryItemList.Clear();

            ChapterData[] data = StoryManager.Instance.GetMainStory();
            // With no data the old items are already gone, so the list is left empty.
            if (data == null)
            {
                return;
            }

            chapterContent.gameObject.SetActive(true);

            for (int i = 0; i < data.Length; i++)
            {
                StoryItem chapterItem = Instantiate(chapterContent, selectContentParent);
                chapterItem.SetChapter(data[i].ChapterID, data[i].Title);

                // Open wins over Read, and Read wins over Lock. Scenarios [Read, Lock, Open] give
                // Open and stop the loop, [Read, Lock] give Read, and [Lock, Lock] leave Lock.
                OpenType openType = OpenType.Lock;
                foreach (StoryScenario scenario in data[i].Scenarios)
                {
                    if (scenario.OpenType == OpenType.Open)
                    {
                        openType = OpenType.Open;
                        break;
                    }
                    else if (scenario.OpenType == OpenType.Read)
                    {
                        openType = OpenType.Read;
                    }
                }
                chapterItem.ShowLockAndNewIcon(openType);
                // Copied per iteration so the closure indexes its own chapter; openType is also
                // declared inside the loop, so each click handler sees its own chapter's state.
                int ii = i;
                chapterItem.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        if (openType == OpenType.Lock)
                        {
                            CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString(), 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, null, null);

                            string title = LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionTitle);
                            // The unlock text takes the requirement of the chapter's first
                            // scenario, together with the previous chapter's number: chapter 3
                            // shows 2.
                            int openValue = data[ii].Scenarios[0].OpenValue;
                            string text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionChapter), openValue, data[ii].ChapterID - 1);
                            PopupDialog dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                            // Only the close button is labelled, and the dialog result is ignored
                            // because there is nothing to do after it closes.
                            dialog.OpenYesNo(title, text, string.Empty, LocalizeTextManager.GetText(TextType.Common.Close), true)
                                .Subscribe(x =>
                                {

                                });
                        }
                        else
                        {
                            // The item's own ID is passed, which SetChapter set from the chapter
                            // ID.
                            story.OnSelected(chapterItem.ID);
                        }
                    }).AddTo(this);

                selectStoryItemList.Add(chapterItem);
            }

            chapterContent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the character list for the current killer-trick, soul-link or card tab; any
        /// other type leaves data null, and the list stays empty.
        /// </summary>
        public void CreateCharacterList()
        {
            for (int i = 0; i < selectStoryItemList.Count; i++)
            {
                Destroy(selectStoryItemList[i].gameObject);
            }
            selectStoryItemList.Clear();

            CharacterScenarioData[] data = null;
            switch (story.StoryOptionType)
            {
                case StoryOptionType.KillerTrick:
                    data = StoryManager.Instance.GetKillerTrickStory();
                    break;
                case StoryOptionType.SoulLink:
                    data = StoryManager.Instance.GetSoulLinkStory();
                    break;
                case StoryOptionType.Card:
                    data = StoryManager.Instance.GetCardStory();
                    break;
            }
            if (data == null)
            {
                return;
            }

            characterContent.gameObject.SetActive(true);

            for (int i = 0; i < data.Length; i++)
            {
                StoryItem characterItem = Instantiate(characterContent, selectContentParent);
                characterItem.SetCharacter(data[i].CharacterID);

                // Unlike chapters, there are only three states here: no scenarios at all means
                // Lock with the button disabled, any Open scenario means Open, and anything else
                // is shown as Read.
                OpenType openType = OpenType.Read;
                if (data[i].StoryScenarios == null)
                {
                    openType = OpenType.Lock;
                    characterItem.SetButtonEnabled(false);
                }
                else
                {
                    foreach (StoryScenario scenario in data[i].StoryScenarios)
                    {
                        if (scenario.OpenType == OpenType.Open)
                        {
                            openType = OpenType.Open;
                            break;
                        }
                    }
                }
                characterItem.ShowLockAndNewIcon(openType);
                characterItem.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        // Locked characters cannot reach this handler because their button was
                        // disabled above.
                        story.OnSelected(characterItem.ID);
                    }).AddTo(this);

                selectStoryItemList.Add(characterItem);
            }

            characterContent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the event list; an event is Open if any of its scenarios is Open and Read
        /// otherwise, and events are never shown as locked here.
        /// </summary>
        public void CreateEventList()
        {
            for (int i = 0; i < selectStoryItemList.Count; i++)
            {
                Destroy(selectStoryItemList[i].gameObject);
            }
            selectStoryItemList.Clear();

            EventData[] data = StoryManager.Instance.GetEventStory();
            if (data == null)
            {
                return;
            }

            eventContent.gameObject.SetActive(true);

            for (int i = 0; i < data.Length; i++)
            {
                StoryItem eventItem = Instantiate(eventContent, selectContentParent);
                // IsPlayingEvent is passed to the item alongside its ID, and ConfirmStory later
                // checks the same flag to decide whether a locked event scenario can be switched
                // to.
                eventItem.SetEvent(data[i].EventID, data[i].IsPlayingEvent);

                OpenType openType = OpenType.Read;
                foreach (StoryScenario scenario in data[i].EventScenarios)
                {
                    if (scenario.OpenType == OpenType.Open)
                    {
                        openType = OpenType.Open;
                        break;
                    }
                }
                eventItem.ShowLockAndNewIcon(openType);
                eventItem.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        story.OnSelected(eventItem.ID);
                    }).AddTo(this);

                selectStoryItemList.Add(eventItem);
            }

            eventContent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the scenario list for the chapter, character or event with selectID, then
        /// builds a header for it and applies the footer area and the active filters. The header is
        /// built even when StoryManager returns no scenarios.
        /// </summary>
        public void CreateScenarioList(int selectID)
        {
            for (int i = 0; i < scenarioStoryItemList.Count; i++)
            {
                Destroy(scenarioStoryItemList[i].gameObject);
            }
            scenarioStoryItemList.Clear();

            StoryScenario[] data = StoryManager.Instance.GetScenarioArray(story.StoryOptionType, selectID);
            if (data != null)
            {
                // Only the first locked main-story scenario gets a details button. For states
                // [Read, Open, Lock, Lock], the third item gets it and the fourth does not.
                bool isFirstLock = true;

                scenarioContent.gameObject.SetActive(true);

                foreach (StoryScenario scenario in data)
                {
                    StoryItem item = Instantiate(scenarioContent, scenarioContentParent);
                    item.SetScenario(scenario);

                    if (story.StoryOptionType == StoryOptionType.MainScenario
                        && scenario.OpenType == OpenType.Lock && isFirstLock)
                    {
                        isFirstLock = false;
                        item.SetDetailsButton(true);
                    }

                    item.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            // Both handlers pass the item itself, so StorySelect can read its ID,
                            // state and open value.
                            story.OnScenarioSelected(item);
                        }).AddTo(this);

                    item.DetailsButtonOnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            story.OnScenarioDetailsSelected(item);
                        }).AddTo(this);

                    scenarioStoryItemList.Add(item);
                }

                scenarioContent.gameObject.SetActive(false);
            }

            // 選択されたあらすじのUI生成
            if (scenarioSelectStoryItem != null)
            {
                // The previous header is destroyed before its replacement is created, so only one
                // ever sits under the header parent.
                Destroy(scenarioSelectStoryItem.gameObject);
            }
            switch (story.StoryOptionType)
            {
                case StoryOptionType.MainScenario:
                    // The header is a clone of the same template the list uses for that kind of
                    // entry; the templates are inactive by now, which is why the clone is switched
                    // on after the switch.
                    scenarioSelectStoryItem = Instantiate(chapterContent, scenarioSelectStoryItemParent);
                    ChapterData mainData = StoryManager.Instance.GetMainStory(selectID);
                    scenarioSelectStoryItem.SetChapter(selectID, mainData.Title);
                    break;
                case StoryOptionType.KillerTrickScenario:
                case StoryOptionType.SoulLinkScenario:
                case StoryOptionType.CardScenario:
                    scenarioSelectStoryItem = Instantiate(characterContent, scenarioSelectStoryItemParent);
                    scenarioSelectStoryItem.SetCharacter(selectID);
                    break;
                case StoryOptionType.EventScenario:
                    scenarioSelectStoryItem = Instantiate(eventContent, scenarioSelectStoryItemParent);
                    EventData eventData = StoryManager.Instance.GetEventStory(selectID);
                    scenarioSelectStoryItem.SetEvent(selectID, eventData.IsPlayingEvent);

                    break;
            }
            scenarioSelectStoryItem.gameObject.SetActive(true);
            // The header only displays the selection and must not react to taps.
            scenarioSelectStoryItem.SetButtonEnabled(false);

            // 選択されたあらすじ用UIの座標を固定
            RectTransform rt = scenarioSelectStoryItem.GetComponent<RectTransform>();
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = Vector2.zero;

            // These run after the items exist; each filter acts only on its own option type, so
            // calling both here is harmless for other tabs.
            SetScenarioScrollView();
            SortCardStory();
            SortSoulLinkStory();
        }

        /// <summary>
        /// カードストーリーの時、フッターの高さに合わせてScrollViewの表示領域を設定する
        /// </summary>
        private void SetScenarioScrollView()
        {
            // A raised bottom anchor shrinks the scroll view from below: card scenarios keep the
            // bottom 15% of the parent free, soul-link scenarios 24%, and every other type uses
            // the full height.
            switch (story.StoryOptionType)
            {
                case StoryOptionType.CardScenario:
                    scenarioScrollView.anchorMin = new Vector2(0f, 0.15f);
                    break;
                case StoryOptionType.SoulLinkScenario:
                    scenarioScrollView.anchorMin = new Vector2(0f, 0.24f);
                    break;
                default:
                    scenarioScrollView.anchorMin = new Vector2(0f, 0f);
                    break;
            }
        }

        /// <summary>
        /// カードストーリーのソート
        /// </summary>
        private void SortCardStory()
        {
            if (story.StoryOptionType == StoryOptionType.CardScenario)
            {
                foreach (var storyItem in scenarioStoryItemList)
                {
                    // All shows every item. Any other value is compared with the card's rarity
                    // cast to CardStorySortType, so the enum values must line up with the rarity
                    // values.
                    if (StoryManager.Instance.CardSortType == CardStorySortType.All)
                    {
                        storyItem.gameObject.SetActive(true);
                    }
                    else
                    {
                        ValdeNor.Card.CardData cardData = ValdeNor.Card.CardManager.Instance.GetCardData(storyItem.CardID);
                        // Items are only hidden, not destroyed, so changing the filter again can
                        // show them without a rebuild.
                        storyItem.gameObject.SetActive(StoryManager.Instance.CardSortType == (CardStorySortType)cardData.Rarity);
                    }
                }
            }
        }

        /// <summary>
        /// ソウルリンクストーリーのターゲットキャラクターでソート
        /// </summary>
        private void SortSoulLinkStory()
        {
            if (story.StoryOptionType == StoryOptionType.SoulLinkScenario)
            {
                foreach (var storyItem in scenarioStoryItemList)
                {
                    // Only scenarios aimed at the stored target character stay visible; with no
                    // target match, the list shows nothing.
                    storyItem.gameObject.SetActive(StoryManager.Instance.TargetCharacterID == storyItem.TargetID);
                }
            }
        }

        /// <summary>
        /// Rebuilds the still gallery and shows the empty-state object when there are no stills. A
        /// null StillNameList leaves the gallery empty.
        /// </summary>
        public void CreateStillList()
        {
            for (int i = 0; i < stillContentList.Count; i++)
            {
                Destroy(stillContentList[i].gameObject);
            }
            stillContentList.Clear();

            // The empty-state object is on for both a null and an empty list, but only null
            // returns early; an empty list just creates no thumbnails.
            notStillObj.SetActive(
                StoryManager.Instance.StillNameList == null || StoryManager.Instance.StillNameList.Count == 0);
            if (StoryManager.Instance.StillNameList == null)
            {
                return;
            }

            stillContent.gameObject.SetActive(true);

            foreach (var stillName in StoryManager.Instance.StillNameList)
            {
                StillContent content = Instantiate(stillContent, stillContentParent);
                content.SetThumbnail(stillName);

                content.StillButtonOnClick()
                    .Subscribe(_ =>
                    {
                        selectStill.gameObject.SetActive(true);
                        // The tapped thumbnail's own StillName fills the single enlarged view,
                        // which the handler in Init hides again.
                        selectStill.SetStill(content.StillName);
                    }).AddTo(this);

                stillContentList.Add(content);
            }

            stillContent.gameObject.SetActive(false);
        }

        /// <summary>
        /// ターゲットキャラクター選択時
        /// </summary>
        /// <param name="targetCharaID"></param>
        public void OnTargetCharacterSelected(int targetCharaID)
        {
            // Stored on StoryManager so the next CreateScenarioList reapplies the same target.
            StoryManager.Instance.TargetCharacterID = targetCharaID;
            SortSoulLinkStory();
        }

        /// <summary>
        /// カードストーリー絞込み選択時
        /// </summary>
        /// <param name="sortType"></param>
        public void OnCardStorySortSelected(CardStorySortType sortType)
        {
            CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString(), 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, null, null);

            // Stored on StoryManager like the target character, so a rebuilt card scenario list
            // keeps the filter.
            StoryManager.Instance.CardSortType = sortType;
            SortCardStory();
        }

        /// <summary>
        /// ストーリー選択確認
        /// </summary>
        /// <param name="item"></param>
        /// <param name="selectID"></param>
        /// <returns></returns>
        public System.IObservable<ConfirmStoryType> ConfirmStory(StoryItem item, int selectID)
        {
            // userRank is read but not used by anything that follows.
            int userRank = UserMaster.UserData.Rank;
            bool isLock = item.OpenType == OpenType.Lock;
            // Unlocked items confirm as Read; a locked item confirms as Lock unless a case below
            // offers a way to unlock it (LockCard, LockEvent).
            ConfirmStoryType confirmStoryType = isLock ? ConfirmStoryType.Lock : ConfirmStoryType.Read;

            // 戻り値のSubject
            Subject<ConfirmStoryType> result = new Subject<ConfirmStoryType>();

            PopupDialog dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();

            string title = isLock ? LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionTitle) : LocalizeTextManager.GetText(TextType.StorySelect.OpenReadTitle);
            // For main-story scenarios the title template takes the item ID as {0}, and the
            // subtitle is added as {1} on a new line; other types show only the subtitle. The play
            // prompt is appended after it.
            string text = story.StoryOptionType == StoryOptionType.MainScenario ? string.Format(LocalizeTextManager.GetText(TextType.StorySelect.MainScenarioTitle) + "\n{1}", item.ID, item.SubTitle) : item.SubTitle;
            text += LocalizeTextManager.GetText(TextType.StorySelect.PopupPlayConfirmation);
            // A locked item starts with no yes label; only the LockCard case and a running event
            // give it one.
            string yes = isLock ? string.Empty : LocalizeTextManager.GetText(TextType.StorySelect.PopupYes);
            string no = LocalizeTextManager.GetText(TextType.Common.Close);

            if (isLock)
            {
                switch (story.StoryOptionType)
                {
                    case StoryOptionType.MainScenario:
                        // Locked main-story text is replaced rather than appended to: first the
                        // level requirement, then the read requirement for the scenario whose ID
                        // is one lower, if StoryManager has one.
                        text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionLevel), item.OpenValue);
                        StoryScenario previousScenario = StoryManager.Instance.GetMainStoryScenario(item.ID - 1);
                        if (previousScenario != null)
                        {
                            text += string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionRead), previousScenario.StoryID, previousScenario.StoryTitle);
                        }
                        break;
                    case StoryOptionType.KillerTrickScenario:
                    case StoryOptionType.SoulLinkScenario:
                    case StoryOptionType.CardScenario:
                        if (item.StoryType == StoryType.SoulLinkStory)
                        {
                            string charaName = CommonEnums.CommonEnums.GetCharacterName((CommonEnums.CharacterID)selectID);
                            string targetName = CommonEnums.CommonEnums.GetCharacterName((CommonEnums.CharacterID)item.TargetID);
                            // Names the selected character from selectID and the partner from the
                            // item's TargetID, with the open value as the third argument.
                            text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionSoulLink), charaName, targetName, item.OpenValue);
                        }
                        else if (item.StoryType == StoryType.SoulLinkKillerTrickStory)
                        {
                            text = LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionSoulLinkKillerTrick);
                        }
                        else
                        {
                            yes = LocalizeTextManager.GetText(TextType.Common.Yes);
                            no = LocalizeTextManager.GetText(TextType.Common.No);
                            // Card stories that are neither kind of soul-link story can be
                            // unlocked from the dialog, so this branch offers yes and no and
                            // reports LockCard.
                            confirmStoryType = ConfirmStoryType.LockCard;

                            string cardName = CardManager.Instance.GetCardData(item.CardID).CardName;
                            text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenConditionSkillTree), cardName);
                        }
                        break;
                    case StoryOptionType.EventScenario:
                        var eventData = StoryManager.Instance.GetEventStory(selectID);
                        // The yes label is only given while the event is running; ConfirmStoryType
                        // is LockEvent either way.
                        yes = eventData.IsPlayingEvent ? LocalizeTextManager.GetText(TextType.StorySelect.ChangeEventScene) : string.Empty;
                        confirmStoryType = ConfirmStoryType.LockEvent;
                        // The text is chosen in order: an ended event, then the first scenario of
                        // a running event, then exchange-type events, and finally point-based
                        // events. The last two show the event title and the item's open value.
                        if (!eventData.IsPlayingEvent)
                        {
                            text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.EventEnd));
                        }
                        else if (item.Number == 1)
                        {
                            text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenEventFirstUnread), eventData.EventTitle);
                        }
                        else if (eventData.EventType == EventType.Exchange)
                        {
                            text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenEventExchange), eventData.EventTitle, item.OpenValue);
                        }
                        else
                        {
                            text = string.Format(LocalizeTextManager.GetText(TextType.StorySelect.OpenEventPoint), eventData.EventTitle, item.OpenValue);
                        }
                        break;
                }
            }

            dialog.OpenYesNo(title, text, yes, no, true)
                .Subscribe(x =>
                {
                    // A result of 1 is taken as the yes button and reports the type chosen above;
                    // any other result reports Close.
                    if (x == 1)
                    {
                        result.OnNext(confirmStoryType);
                    }
                    else
                    {
                        result.OnNext(ConfirmStoryType.Close);
                    }

                    result.OnCompleted();
                }).AddTo(this);

            return result.AsObservable();
        }

        /// <summary>
        /// Prepares the footer for the selected scenario list. For soul-link scenarios it may first
        /// choose a target character automatically.
        /// </summary>
        public void SetFooterUI(int selectID)
        {
            if (story.StoryOptionType == StoryOptionType.SoulLinkScenario)
            {
                // ソウルリンクの話 かつ selectIDのキャラクターのストーリーを読んだことがない場合、
                // 自動選択の動きに遷移する
                if (!StoryManager.Instance.IsReadTargetCharacter)
                {
                    // Fallbacks: the target defaults to ID 1 when no pair has a level above zero.
                    int selectTargetID = 1;
                    int maxTarget = 1;
                    int maxLevel = 0;
                    bool isSelected = false;

                    var characterIDs = CommonEnums.CommonEnums.CharacterIDs;
                    var soulLinkLevel = new int[CharacterManager.Instance.GetCharacterCount()];

                    // Sums the link levels in both directions between the selected character and
                    // every other character, and keeps the first character with the highest sum as
                    // maxTarget; the selected character's own slot stays 0. With selectID 1 and
                    // characters 2, 3 and 4 summing to 5, 8 and 3, maxTarget is 3 and the maximum
                    // is 8.
                    for (int i = 0; i < CharacterManager.Instance.GetCharacterCount(); i++)
                    {
                        if (selectID == (int)characterIDs[i])
                            continue;

                        SoulLinkData selectToN =
                            CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)selectID, characterIDs[i]);
                        SoulLinkData nToSelect =
                            CharacterManager.Instance.GetSoulLink(characterIDs[i], (CommonEnums.CharacterID)selectID);
                        soulLinkLevel[i] = selectToN.Level + nToSelect.Level;
                        if (maxLevel < soulLinkLevel[i])
                        {
                            maxTarget = (int)characterIDs[i];
                            maxLevel = soulLinkLevel[i];
                        }
                    }

                    // The maximum is reset to rank only this character's Open soul-link scenarios.
                    // Soul-link levels are looked up at TargetID - 1, so character ID n must sit
                    // at index n - 1 in CharacterIDs.
                    maxLevel = 0;
                    CharacterScenarioData data = StoryManager.Instance.GetSoulLinkStory(selectID);
                    if (data != null && data.StoryScenarios != null)
                    {
                        foreach (var storyScenario in data.StoryScenarios)
                        {
                            if(storyScenario.OpenType == OpenType.Open)
                            {
                                // Continuing the example, Open targets [2, 4] pick 2, because 4's
                                // sum of 3 is lower. Open targets [2, 3] move on to 3, which is
                                // maxTarget, so the loop stops.
                                if (maxLevel < soulLinkLevel[storyScenario.TargetID - 1])
                                {
                                    selectTargetID = storyScenario.TargetID;
                                    maxLevel = soulLinkLevel[storyScenario.TargetID - 1];
                                    isSelected = true;
                                    if (maxTarget == storyScenario.TargetID)
                                        break;
                                }
                            }
                        }
                    }

                    // When no Open scenario had a sum above zero, the overall strongest partner is
                    // used.
                    StoryManager.Instance.TargetCharacterID = (isSelected) ? selectTargetID : maxTarget;
                }
                else
                {
                    // The flag is consumed here, so the next call selects a target automatically
                    // again unless something sets it.
                    StoryManager.Instance.IsReadTargetCharacter = false;
                }
            }
            footer.SetScenarioContent(story.StoryOptionType, selectID);
        }

        public void ChangeShowOptionType(StoryOptionType before, StoryOptionType after)
        {
            // Hiding must come first: list types share one panel, so switching from KillerTrick to
            // SoulLink hides and then reshows selectListObj; the reverse order would leave it
            // hidden.
            ShowOptionType(before, false);
            ShowOptionType(after, true);
            SetCommentaryText(after);
        }

        public void ShowOptionType(StoryOptionType storyOptionType, bool isShow)
        {
            // The five list types share the selection panel, the five scenario types share the
            // scenario panel, and Still has its own; any other value changes nothing.
            switch (storyOptionType)
            {
                case StoryOptionType.MainStoryChapter:
                case StoryOptionType.KillerTrick:
                case StoryOptionType.SoulLink:
                case StoryOptionType.Card:
                case StoryOptionType.Event:
                    selectListObj.SetActive(isShow);
                    break;
                case StoryOptionType.MainScenario:
                case StoryOptionType.KillerTrickScenario:
                case StoryOptionType.SoulLinkScenario:
                case StoryOptionType.CardScenario:
                case StoryOptionType.EventScenario:
                    scenarioListObj.SetActive(isShow);
                    break;
                case StoryOptionType.Still:
                    stillListObj.SetActive(isShow);
                    break;
            }
        }

        private void SetCommentaryText(StoryOptionType storyOptionType)
        {
            // A list type and its scenario type show the same commentary text, so moving into a
            // scenario list keeps the explanation of its tab.
            switch (storyOptionType)
            {
                case StoryOptionType.MainStoryChapter:
                case StoryOptionType.MainScenario:
                    commentaryText.text = LocalizeTextManager.GetText(TextType.StorySelect.CommentaryMain);
                    break;
                case StoryOptionType.KillerTrick:
                case StoryOptionType.KillerTrickScenario:
                    commentaryText.text = LocalizeTextManager.GetText(TextType.StorySelect.CommentaryKillerTrick);
                    break;
                case StoryOptionType.SoulLink:
                case StoryOptionType.SoulLinkScenario:
                    commentaryText.text = LocalizeTextManager.GetText(TextType.StorySelect.CommentarySoulLink);
                    break;
                case StoryOptionType.Card:
                case StoryOptionType.CardScenario:
                    commentaryText.text = LocalizeTextManager.GetText(TextType.StorySelect.CommentaryCard);
                    break;
                case StoryOptionType.Event:
                case StoryOptionType.EventScenario:
                    commentaryText.text = LocalizeTextManager.GetText(TextType.StorySelect.CommentaryEvent);
                    break;
                case StoryOptionType.Still:
                    commentaryText.text = LocalizeTextManager.GetText(TextType.StorySelect.CommentaryStill);
                    break;
            }
        }

        /// <summary>
        /// 指定したタブをONにする
        /// </summary>
        /// <param name="storyOptionType"></param>
        public void OnTabs(StoryOptionType storyOptionType)
        {
            // Tabs are stored from value 1, so MainStoryChapter, if it is 1, maps to index 0.
            tabs[(int)storyOptionType - 1].SetIsOn();
        }

        /// <summary>
        /// Destroys the clones still held, then drops the lists. The header clone is only released,
        /// not destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (selectStoryItemList != null)
            {
                for (int i = 0; i < selectStoryItemList.Count; i++)
                {
                    Destroy(selectStoryItemList[i].gameObject);
                }
            }
            selectStoryItemList.Clear();
            selectStoryItemList = null;

            if (scenarioStoryItemList != null)
            {
                for (int i = 0; i < scenarioStoryItemList.Count; i++)
                {
                    Destroy(scenarioStoryItemList[i].gameObject);
                }
            }
            scenarioStoryItemList.Clear();
            scenarioStoryItemList = null;

            if (stillContentList != null)
            {
                for (int i = 0; i < stillContentList.Count; i++)
                {
                    Destroy(stillContentList[i].gameObject);
                }
            }
            scenarioSelectStoryItem = null;
            stillContentList.Clear();
            stillContentList = null;
        }
    }
}

/*
 * Story selection screen. Init fetches unread data and the first list in sequence, then shows it.
 * Tabs and selections move between the list types and their scenario lists by adding or
 * subtracting scenarioOptionOffset, and each scenario list sets the back button to return to its
 * parent list. Picking a story goes through view.ConfirmStory. A readable story is reported to the
 * server, and the scene then changes with any first-play reward attached.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using SceneManage.Scene;
using VELBEVEX.Network;
using ValdeNor.Menu;
using ValdeNor.UI;

namespace ValdeNor.Story
{
    /// <summary>
    /// ストーリー選択画面（Scenes.StorySelect）。タブで種類を選び、章・キャラクター・イベントから
    /// 話の一覧を開き、選んだ話を解放条件を確かめてから再生する。表示は StoryView に任せる。
    /// </summary>
    public class StorySelect : MenuChildScene
    {
        #region UnityEditor上設定項目
        /// <summary>画面の表示</summary>
        [SerializeField] private StoryView view;
        /// <summary>タブの未読表示</summary>
        [SerializeField] private TabsNoticeSignController tabsNotice;
        /// <summary>あらすじポップアップ</summary>
        [SerializeField] private ScenarioDetailsPopup scenarioDetailsPopupPrefab;
        #endregion

        /// <summary>話一覧と、その元の一覧（章・キャラクター・イベント）の値の差</summary>
        private const int scenarioOptionOffset = StoryOptionType.MainScenario - StoryOptionType.MainStoryChapter;

        /// <summary>開いている章・キャラクター・イベントのID</summary>
        private int selectID;
        /// <summary>タブを画面の側から切り替えている間は、タブの通知を無視する</summary>
        private bool isTabLocked;
        /// <summary>
        /// The data this screen was opened with; it is null when none was given, and the screen
        /// then starts on the chapter list.
        /// </summary>
        private StorySceneData storySceneData;

        /// <summary>表示中の一覧の種類</summary>
        public StoryOptionType StoryOptionType { get; private set; }

        /// <summary>初期化処理</summary>
        public override void Init(Action initEndEvent = null)
        {
            // Scene data of another type also counts as none here, because `as` yields null.
            storySceneData = SceneData as StorySceneData;
            var mode = storySceneData != null ? storySceneData.Mode : StorySceneData.SelectMode.Chapter;
            var firstOption = FirstOptionType(mode);
            // The saved SelectID is used only when the first list is a scenario list; list types
            // always open with 0.
            int firstSelectID = IsScenarioList(firstOption) && storySceneData != null ? storySceneData.SelectID : 0;

            view.Init();

            // 未読情報と最初に開く一覧をそろえてから表示する
            StoryManager.Instance.RequestUnread()
                .Do(unread => tabsNotice.SetActiveNotices(unread))
                .ContinueWith(_ => StoryManager.Instance.RequestStory(firstOption))
                .Subscribe(_ =>
                {
                    // SetTab runs before ShowOption so that moving the tabs cannot trigger a
                    // second fetch through OnTabChanged.
                    SetTab(firstOption);
                    ShowOption(firstOption, firstSelectID);

                    // Delegate combination runs the caller's action first and then ShowReward,
                    // whenever base.Init invokes it.
                    initEndEvent += ShowReward;
                    base.Init(initEndEvent);
                })
                .AddTo(this);
        }

        /// <summary>タブの切り替え</summary>
        /// <param name="toggleID">タブの種類（StoryOptionType の値）</param>
        public void OnTabChanged(int toggleID)
        {
            // Set only inside SetTab, so only tab moves made by the screen itself are ignored;
            // taps by the player pass.
            if (isTabLocked)
            {
                return;
            }

            var optionType = (StoryOptionType)toggleID;
            // Each tab change fetches that family again and opens its top list with ID 0.
            StoryManager.Instance.RequestStory(optionType)
                .Subscribe(_ => ShowOption(optionType, 0))
                .AddTo(this);
        }

        /// <summary>章・キャラクター・イベントの選択。その話一覧を開く</summary>
        public void OnSelected(int id)
        {
            // Only list types open a scenario list. Scenario rows and stills have their own
            // handlers, so taps on them do nothing here.
            if (IsScenarioList(StoryOptionType) || StoryOptionType == StoryOptionType.Still)
            {
                return;
            }

            CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
            // For example, on the KillerTrick list, adding the offset opens KillerTrickScenario
            // for the tapped character ID. This needs each list type and its scenario type to be
            // the same distance apart in the enum.
            ShowOption(StoryOptionType + scenarioOptionOffset, id);
        }

        /// <summary>
        /// 話の選択。確認の後、解放済みなら再生し、カードの鍵ならスキルツリーへ、
        /// イベントの鍵ならイベントトップへ移る
        /// </summary>
        public void OnScenarioSelected(StoryItem item)
        {
            CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
            view.ConfirmStory(item, selectID)
                .Subscribe(confirmStoryType =>
                {
                    // Any other confirm result, such as a cancel, does nothing.
                    switch (confirmStoryType)
                    {
                        case ConfirmStoryType.Read:
                            PlayStory(item);
                            break;
                        case ConfirmStoryType.LockCard:
                            ChangeChildScene(Scenes.SkillTree, new SkillTreeSceneData(item.CardID, Scenes.StorySelect));
                            break;
                        case ConfirmStoryType.LockEvent:
                            // selectID is the event ID here, because this result comes from an
                            // event story list.
                            ChangeChildScene(Scenes.EventTop, new EventSceneData(selectID, Scenes.StorySelect));
                            break;
                    }
                })
                .AddTo(this);
        }

        /// <summary>あらすじの表示。読むボタンで再生する</summary>
        public void OnScenarioDetailsSelected(StoryItem item)
        {
            // The popup needs the full scenario, so it is looked up again by item.ID in the
            // current list. If it is not found, no popup opens and no sound plays.
            var scenarios = StoryManager.Instance.GetScenarioArray(StoryOptionType, selectID);
            var scenario = scenarios != null ? scenarios.FirstOrDefault(s => s.StoryID == item.ID) : null;
            if (scenario == null)
            {
                return;
            }

            CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
            var popupAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(scenarioDetailsPopupPrefab);
            var popup = (ScenarioDetailsPopup)popupAnimator.Popup;
            popup.Initialize(StoryOptionType, scenario)
                .Open()
                .Subscribe(x =>
                {
                    // Only a result of 1 plays the story. The popup object is destroyed on
                    // completion, whether or not the story played.
                    if (x == 1)
                    {
                        PlayStory(item);
                    }
                }, () =>
                {
                    Destroy(popupAnimator.gameObject);
                })
                .AddTo(this);
        }

        /// <summary>
        /// 一覧の表示を切り替える。話一覧のときは戻るボタンで元の一覧へ戻す
        /// </summary>
        private void ShowOption(StoryOptionType optionType, int id)
        {
            // The old type is kept so that the view can switch from it to the new one.
            var before = StoryOptionType;
            StoryOptionType = optionType;
            selectID = id;

            switch (optionType)
            {
                case StoryOptionType.MainStoryChapter:
                    view.CreateChapterList();
                    break;
                case StoryOptionType.KillerTrick:
                case StoryOptionType.SoulLink:
                case StoryOptionType.Card:
                    view.CreateCharacterList();
                    break;
                case StoryOptionType.Event:
                    view.CreateEventList();
                    break;
                case StoryOptionType.Still:
                    view.CreateStillList();
                    break;
                default:
                    // The footer picks the soul link partner first, so the new list is filtered
                    // by it.
                    view.SetFooterUI(id);
                    // Reached only for scenario list types, since every list type and Still has
                    // its own case above.
                    view.CreateScenarioList(id);
                    break;
            }
            view.ChangeShowOptionType(before, optionType);

            if (IsScenarioList(optionType))
            {
                // Subtracting the offset gives the parent list, for example CardScenario gives
                // Card. Back then reopens that list with ID 0.
                var listType = optionType - scenarioOptionOffset;
                MenuController.CommonActionControl.SetPrevAction(() => ShowOption(listType, 0));
            }
            else
            {
                MenuController.SetDefaultPrevAction();
            }
        }

        /// <summary>タブを合わせる（タブからの通知は起こさない）</summary>
        private void SetTab(StoryOptionType optionType)
        {
            // The lock covers only this synchronous call. A scenario type selects its parent's
            // tab, because tabs exist only for the list types.
            isTabLocked = true;
            view.OnTabs(IsScenarioList(optionType) ? optionType - scenarioOptionOffset : optionType);
            isTabLocked = false;
        }

        /// <summary>
        /// 再生の記録をサーバーに送り（初回は報酬を受け取る）、ストーリーへ移る
        /// </summary>
        private void PlayStory(StoryItem item)
        {
            // ReturnMode is stored in the data so that the story scene knows which scenario list
            // to come back to; SelectID lets that list reopen on the same chapter, character or
            // event.
            var storyData = new StorySceneData(ReturnMode(StoryOptionType), Scenes.StorySelect)
            {
                ScenarioId = ScenarioId(item),
                SelectID = selectID,
                StoryID = item.ID,
                Title = item.SubTitle,
                CardID = item.CardID,
            };

            IObservable<VELBEVEX.Network.Common.RewardData> request;
            switch (item.StoryType)
            {
                case StoryType.CardStory:
                case StoryType.ProgressStory:
                    // Card and progress stories report the selected ID and the story number.
                    // Killer trick and soul link stories also send the StoryType as an int, while
                    // event stories send the story ID instead of the number.
                    request = new StoryCardPlay(selectID, item.Number).OnRequestAsObservable()
                        .Select(nwData => nwData.ResponseData.StoryCardReward);
                    break;
                case StoryType.KillerTrickStory:
                case StoryType.SoulLinkKillerTrickStory:
                case StoryType.SoulLinkStory:
                    request = new StoryKillerTrickPlay(selectID, item.Number, (int)item.StoryType).OnRequestAsObservable()
                        .Select(nwData => nwData.ResponseData.StoryKillerTrickReward);
                    break;
                case StoryType.EventStory:
                    request = new StoryEventPlay(selectID, item.ID).OnRequestAsObservable()
                        .Select(nwData => nwData.ResponseData.StoryReward);
                    break;
                default:
                    // Types without a play request emit null at once, so the scene still changes,
                    // just without a reward.
                    request = Observable.Return<VELBEVEX.Network.Common.RewardData>(null);
                    break;
            }

            request.Subscribe(reward =>
            {
                // An ItemId of 0 together with an ItemType of 0 means no reward.
                if (reward != null && (reward.ItemId != 0 || reward.ItemType != 0))
                {
                    storyData.Reward = new RewardData(reward);
                }
                // Reward stays null unless the check above passed. The scene changes only after
                // the request emits, so a failed request never changes the scene.
                ChangeScene(Scenes.Story, null, storyData);
            })
            .AddTo(this);
        }

        /// <summary>ストーリーから戻ったときの初回報酬の表示</summary>
        private void ShowReward()
        {
            // Shown only when returning from the story scene with a reward attached; other ways
            // into this screen show nothing.
            if (storySceneData != null && storySceneData.PrevScene == Scenes.Story && storySceneData.Reward != null)
            {
                Game.Require.DontDestroy<PopupManager>.Instance.OpenRewardPopup(storySceneData.Reward);
            }
        }

        /// <summary>
        /// シナリオID。先頭2文字が種類、次が章・キャラクター・イベントのID、最後が話数。
        /// 例: メインストーリー2章3話は ma002_003
        /// </summary>
        private string ScenarioId(StoryItem item)
        {
            string prefix;
            switch (item.StoryType)
            {
                case StoryType.MainStory: prefix = "ma"; break;
                case StoryType.KillerTrickStory: prefix = "ki"; break;
                case StoryType.ProgressStory: prefix = "pr"; break;
                case StoryType.SoulLinkKillerTrickStory: prefix = "sk"; break;
                case StoryType.SoulLinkStory: prefix = "sl"; break;
                case StoryType.EventStory: prefix = "ev"; break;
                // CardStory and any other type not listed above get the "ch" prefix.
                default: prefix = "ch"; break;
            }
            // D3 pads to at least three digits without cutting, so a soul link story with selectID
            // 12 and number 5 becomes sl012_005, and an ID of 1234 stays 1234.
            return string.Format("{0}{1:D3}_{2:D3}", prefix, selectID, item.Number);
        }

        /// <summary>ストーリー終了後に戻る一覧</summary>
        private static StorySceneData.SelectMode ReturnMode(StoryOptionType optionType)
        {
            switch (optionType)
            {
                case StoryOptionType.KillerTrickScenario: return StorySceneData.SelectMode.KillerTrickScenario;
                case StoryOptionType.SoulLinkScenario: return StorySceneData.SelectMode.SoulLinkScenario;
                case StoryOptionType.CardScenario: return StorySceneData.SelectMode.CardScenario;
                case StoryOptionType.EventScenario: return StorySceneData.SelectMode.EventScenario;
                // MainScenario and every non-scenario type fall back to the main story list.
                default: return StorySceneData.SelectMode.MainScenario;
            }
        }

        /// <summary>開き方から最初に出す一覧</summary>
        private static StoryOptionType FirstOptionType(StorySceneData.SelectMode mode)
        {
            switch (mode)
            {
                case StorySceneData.SelectMode.MainScenario: return StoryOptionType.MainScenario;
                case StorySceneData.SelectMode.KillerTrickScenario: return StoryOptionType.KillerTrickScenario;
                case StorySceneData.SelectMode.SoulLinkScenario: return StoryOptionType.SoulLinkScenario;
                case StorySceneData.SelectMode.CardScenario: return StoryOptionType.CardScenario;
                case StorySceneData.SelectMode.EventScenario: return StoryOptionType.EventScenario;
                // Chapter, EventTop, SkillTree, MiniEvent and Resume all open on the chapter list.
                default: return StoryOptionType.MainStoryChapter;
            }
        }

        private static bool IsScenarioList(StoryOptionType optionType)
        {
            // Every value from MainScenario upward counts as a scenario list, so all list types,
            // including Still, have to stay below it.
            return optionType >= StoryOptionType.MainScenario;
        }
    }
}

/*
 * Runs a menu screen that shows one card's skill tree. On Init it resolves the card ID from scene
 * data, loads the card's tree from the server, builds the panel nodes and the shortcut list, and
 * only then completes base initialization. Tapping a node branches on its open state: an unopened
 * node collects itself and its chain of unopened predecessors into openDataList, shows the open
 * dialog, and on confirmation sends a single or bulk open request; an opened node offers a jump to
 * the screen that uses its reward; a level-locked node shows its condition. Open responses play
 * node effects first, then write the new open states, rewards, progress rate, stardust and star
 * values back into the stage, the UI and the shared managers. openDataList, stardustList, cardID
 * and characterID are the state these steps share, and the two IDs must be set before any request
 * or scene data is built from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using SceneManage.Scene;
using ValdeNor.UI;
using Game.Require;
using ValdeNor.Card;
using ValdeNor.Menu;
using ValdeNor.Item;
using ValdeNor.Character;
using ValdeNor.Story;
using ValdeNor.User;
using CommonEnums;
using CRI.Adx2;
using ValdeNor.LocalizeText;
using VELBEVEX.Network;

namespace ValdeNor.SkillTree
{
    /// <summary>
    /// スキルツリー
    /// </summary>
    public class SkillTree : MenuChildScene
    {
        #region //SerializeField
        [SerializeField] StarDustSetting starDustSetting = null;
        [SerializeField] CardInfoSetting cardInfoSetting = null;
        [SerializeField] SkillTreeStage skillTreeStage = null;
        [SerializeField] SkillTreeOpen skillTreeOpen = null;
        [SerializeField] ShortcutController shortcutController = null;
        [SerializeField] Image complete = null;
        [SerializeField] GameObject tapPreevintion = null;
        /// <summary>
        /// Progress percentage at or above which the complete mark is shown; checked at load and
        /// after every open response.
        /// </summary>
        const int maxOpenRate = 100;

        /// <summary>
        /// スキルツリーアイコン
        /// </summary>
        [SerializeField] Sprite[] treeIcons = null;

        /// <summary>
        /// ショートカットアイコン
        /// </summary>
        [HeaderAttribute("パラメーターを除いてツリーアイコンと同じ並び")]
        [SerializeField] Sprite[] shortcutIcons = null;
        #endregion

        /// <summary>
        /// Card whose tree is shown; stays 1 unless Init finds SkillTreeSceneData on this scene or
        /// on the menu controller.
        /// </summary>
        private int cardID = 1;
        /// <summary>
        /// Copied from the card data in SetCardData and used for story keys, story play requests
        /// and the dancer and dressing room scene data.
        /// </summary>
        private int characterID = 1;
        /// <summary>
        /// PanelID of the panel whose open dialog was last shown; -1 means none yet, so a first tap
        /// never counts as a repeat tap that closes the dialog.
        /// </summary>
        private int openIndex = -1;
        /// <summary>
        /// Path that a pending open would unlock, sorted by PanelID: the tapped panel plus each
        /// unopened predecessor. Filled by SeachOpenDataList, read by SelectPanelsLine and by
        /// RequestSkillTreeOpen, where a count above 1 selects the bulk request.
        /// </summary>
        private List<SkillTreeData> openDataList = new List<SkillTreeData>();
        /// <summary>
        /// Stardust items the player holds, rebuilt from each server response by SetItem and handed
        /// to both the open dialog and the stardust display.
        /// </summary>
        private List<ItemData> stardustList = new List<ItemData>();

        #region //PublicMethod
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="initEndEvent"></param>
        public override void Init(Action initEndEvent = null)
        {
            // Stays null when no scene data of this type is found; the story-return handling below
            // checks for that.
            SkillTreeSceneData skillTreeData = null;
            // Data set on this child scene wins over the menu controller's scene data.
            if (SceneData != null && SceneData is SkillTreeSceneData)
            {
                skillTreeData = (SkillTreeSceneData)SceneData;
                cardID = skillTreeData.CardID;
            }
            else if (MenuController.SceneData != null && MenuController.SceneData is SkillTreeSceneData)
            {
                skillTreeData = (SkillTreeSceneData)MenuController.SceneData;
                cardID = skillTreeData.CardID;
            }

            // The scene held an icon a panel type and a shortcut icon a type from IllustChanged; blank where none were set.
            if (treeIcons.Length == 0) treeIcons = new Sprite[Enum.GetValues(typeof(ValdeNor.Item.SkillTreeItemType)).Length];
            // Shortcut icons take three fewer slots than tree icons, matching the header note that
            // the parameter entries are left out of the shortcut order.
            if (shortcutIcons.Length == 0) shortcutIcons = new Sprite[treeIcons.Length - 3];
            // The manager gets its icons before any node is built, because SetSkillTree creates
            // the nodes only when the response arrives.
            SingletonMonoBehaviour<SkillTreeManager>.Instance.InitSkillTree(treeIcons, shortcutIcons);

            // Lets the open dialog fade the selected path on or off through the same method the
            // tap handler uses.
            skillTreeOpen.SelectPanelsLineAction = (isSelect) => SelectPanelsLine(isSelect);

            // Each shortcut tap scrolls the stage to the given panel.
            shortcutController.InitShortcut((panelID) => OnClickShortcut(panelID));

            // The open dialog and the tap blocker start hidden; the tap handler and the open
            // effects show them later.
            skillTreeOpen.gameObject.SetActive(false);
            tapPreevintion.SetActive(false);

            // Runs before the request so the card panel and complete mark show while the tree is
            // loading.
            SetCardData();

            // Everything that needs the tree waits for this response; without it the nodes,
            // shortcuts and base initialization never run.
            VELBEVEX.Network.CardSkillTreeInfo cardSkillTree = new VELBEVEX.Network.CardSkillTreeInfo(cardID);
            cardSkillTree.OnRequestAsObservable()
                         .Subscribe(nwData =>
                         {
                             // Stored on the shared manager before the nodes are built, so
                             // anything that reads the flag while building sees the value for this
                             // card.
                             SingletonMonoBehaviour<SkillTreeManager>.Instance.IsEventCard = nwData.ResponseData.IsEventCard;
                             SetSkillTree(nwData.ResponseData);
                             // Shortcuts are built from the nodes that SetSkillTree just created,
                             // so these two calls must stay in this order.
                             shortcutController.SetShortcut(skillTreeStage.SkillTreeNodes);

                             // Called only after the tree exists, so initEndEvent fires with nodes
                             // and shortcuts ready.
                             base.Init(initEndEvent);

                             // Returning from a story opened here: scroll to the panel that was
                             // read and show any reward the story play request returned.
                             if (skillTreeData != null && skillTreeData.IsReadStory)
                             {
                                 skillTreeStage.SetTargetMoveContent(skillTreeData.ReadStoryPanelID);
                                 if (skillTreeData.Reward != null)
                                 {
                                     // A reward with item ID 0 and type None counts as empty and
                                     // shows no popup.
                                     if (skillTreeData.Reward.ItemID != 0 || skillTreeData.Reward.ItemType != ItemType.None)
                                     {
                                         PopupManager.Instance.OpenRewardPopup(skillTreeData.Reward, string.Empty);
                                     }
                                 }
                                 // Cleared so that a later Init with the same scene data does not
                                 // scroll and show the reward again.
                                 skillTreeData.IsReadStory = false;
                             }
                         })
                         .AddTo(this);
        }
        #endregion

        #region //PrivateMethod
        /// <summary>
        /// カード情報更新
        /// </summary>
        void SetCardData()
        {
            // Reads the card from the local card manager; no server call happens here.
            var cardData = SingletonMonoBehaviour<CardManager>.Instance.GetCardData(cardID);
            characterID = cardData.CharacterID;
            // Shows the card's parameter view; the stat and rate values are later refreshed
            // piecemeal by the open responses.
            cardInfoSetting.SetCardData(cardData, null, DisplayInformation.Parameter, false);

            // For example, an open rate of 100 shows the complete mark and 99 hides it.
            complete.gameObject.SetActive(cardData.SkillTreeOpenRate >= maxOpenRate);
        }

        /// <summary>
        /// ショートカットボタンクリック時
        /// </summary>
        /// <param name="panelID">スキルツリーID</param>
        void OnClickShortcut(int panelID)
        {
            // The stage scrolls its content so the given panel is in view.
            skillTreeStage.SetTargetMoveContent(panelID);
        }

        /// <summary>
        /// スキルツリー情報の設定
        /// </summary>
        /// <param name="data"></param>
        void SetSkillTree(VELBEVEX.Network.CardSkillTreeInfo.ResponseBody.BasicData data)
        {
            // Builds one node per entry in the server list; the rest of this class reaches a node
            // either by index PanelID - 1 or by searching for its PanelID.
            skillTreeStage.SetSkillTreeNodes(cardID, data.SkillTreeList);

            // Each tap subscription captures its own node, and AddTo(this) ends it when this
            // component is destroyed.
            foreach (var node in skillTreeStage.SkillTreeNodes)
            {
                node.OnClick()
                    .Subscribe(_ =>
                    {
                        CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
                        // The node's OpenType is read at tap time, so state changes written by
                        // ChangeOpenType take effect on the next tap without subscribing again.
                        switch (node.SkillTreeData.OpenType)
                        {
                            case OpenType.Openable:
                            case OpenType.NotOpened:
                                // Tapping the same panel while its dialog is open acts as a
                                // toggle: the path highlight is cleared, the shortcuts return and
                                // the dialog closes.
                                if (openIndex == node.SkillTreeData.PanelID && skillTreeOpen.IsOpen)
                                {
                                    SelectPanelsLine(false);
                                    skillTreeOpen.Close();
                                }
                                else
                                {
                                    // Recorded before the dialog opens so that the next tap on
                                    // this panel is recognized as a repeat.
                                    openIndex = node.SkillTreeData.PanelID;

                                    // Must run before Initialize, which takes the freshly built
                                    // path list.
                                    SeachOpenDataList(node.SkillTreeData.PanelID);

                                    // Open emits when the player confirms; info.isStardust tells
                                    // the request whether stardust pays for the open.
                                    skillTreeOpen.Initialize(openDataList)
                                                 .Open()
                                                 .Subscribe(info =>
                                                 {
                                                     RequestSkillTreeOpen(node, info.isStardust);
                                                 })
                                                 .AddTo(this);
                                }
                                break;
                            case OpenType.Open:
                                // An opened panel shows a popup naming its reward; for reward
                                // types with a matching screen, a Yes answer jumps to that screen.
                                var title = LocalizeText.LocalizeTextManager.GetText(TextType.SkillTree.PopupRewardTitle);
                                var m_Message = string.Format(LocalizeText.LocalizeTextManager.GetText(TextType.SkillTree.PopupRewardName), GetRewardName(node.SkillTreeData));
                                var ok = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Yes);
                                var cancel = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.No);

                                // Stays null for reward types without a destination, so a Yes
                                // answer then does nothing.
                                Action changeSceneAction = null;
                                switch (node.SkillTreeData.PanelData.RewardType)
                                {
                                    case RewardType.IllustChange:
                                        m_Message += LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.PopupCardDetails);
                                        changeSceneAction = () =>
                                        {
                                            // The card details scene gets CardDetails as its
                                            // return scene.
                                            var sceneData = new CardDetailsData(cardID, Scenes.CardDetails);
                                            ChangeChildScene(Scenes.CardDetails, sceneData);
                                        };
                                        break;
                                    case RewardType.Voice:
                                        m_Message += LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.PopupDancerDetails);
                                        changeSceneAction = () =>
                                        {
                                           // Opens the dancer details for this card's character
                                           // with the voice view selected.
                                           var sceneData = new DancerDetailsSceneData((CharacterID)characterID, Scenes.DancerDetails)
                                           {
                                               DancerDetailsType = DancerDetailsType.Voice
                                           };
                                           ChangeChildScene(Scenes.DancerDetails, sceneData);
                                        };
                                        break;
                                    case RewardType.KillerTrick:
                                        m_Message += LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.PopupTeamFormation);
                                        changeSceneAction = () =>
                                        {
                                            // Team formation gets no scene data.
                                            ChangeChildScene(Scenes.TeamFormation, null);
                                        };
                                        break;
                                    case RewardType.CharaStory:
                                        m_Message += LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.PopupReadStory);
                                        changeSceneAction = () =>
                                        {
                                            // Story scene data names SkillTree as the return scene
                                            // and carries CardID and SelectID, which Init reads
                                            // back to scroll to this panel and show the reward.
                                            var storyData = new StorySceneData(StorySceneData.SelectMode.SkillTree, Scenes.SkillTree)
                                            {
                                                ScenarioId = GetScenarioDataName(node.SkillTreeData.PanelData.StoryType, node.SkillTreeData.PanelData.StoryNumber),
                                                CardID = cardID,
                                                SelectID = node.SkillTreeData.PanelID
                                            };

                                            // Card and progress stories use one play request and
                                            // killer trick stories another; both attach any reward
                                            // and then change to the story scene.
                                            switch (node.SkillTreeData.PanelData.StoryType)
                                            {
                                                case StoryType.CardStory:
                                                case StoryType.ProgressStory:
                                                    VELBEVEX.Network.StoryCardPlay storyCardPlay = new VELBEVEX.Network.StoryCardPlay(characterID, node.SkillTreeData.PanelData.RewardValue);
                                                    storyCardPlay.OnRequestAsObservable().Subscribe(nwData =>
                                                    {
                                                        if (nwData.ResponseData.StoryCardReward != null)
                                                        {
                                                            // An item ID of 0 with item type 0 is treated as no
                                                            // reward, so storyData.Reward stays unset.
                                                            if (nwData.ResponseData.StoryCardReward.ItemId != 0 || nwData.ResponseData.StoryCardReward.ItemType != 0)
                                                            {
                                                                storyData.Reward = new ValdeNor.UI.RewardData(nwData.ResponseData.StoryCardReward);
                                                            }
                                                        }
                                                        // ストーリー切り替え
                                                        ChangeScene(Scenes.Story, sceneData: storyData);
                                                    })
                                                    .AddTo(this);
                                                    break;

                                                case StoryType.KillerTrickStory:
                                                    VELBEVEX.Network.StoryKillerTrickPlay killerTrickPlay = new VELBEVEX.Network.StoryKillerTrickPlay(characterID, node.SkillTreeData.PanelData.RewardValue, (int)node.SkillTreeData.PanelData.StoryType);
                                                    killerTrickPlay.OnRequestAsObservable()
                                                                   .Subscribe(nwData =>
                                                                   {
                                                                       if (nwData.ResponseData.StoryKillerTrickReward != null)
                                                                       {
                                                                           if (nwData.ResponseData.StoryKillerTrickReward.ItemId != 0 || nwData.ResponseData.StoryKillerTrickReward.ItemType != 0)
                                                                           {
                                                                               storyData.Reward = new ValdeNor.UI.RewardData(nwData.ResponseData.StoryKillerTrickReward);
                                                                           }
                                                                       }

                                                                       // ストーリー切り替え
                                                                       ChangeScene(Scenes.Story, sceneData: storyData);
                                                                   })
                                                                   .AddTo(this);
                                                    break;
                                            }
                                        };
                                        break;
                                    case RewardType.Costume:
                                        m_Message += LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.PopupDressingRoom);
                                        changeSceneAction = () =>
                                        {
                                            var sceneData = new DressingRoomSceneData((CharacterID)characterID, DressingRoomType.DressingRoom, Scenes.DressingRoom);
                                            ChangeChildScene(Scenes.DressingRoom, sceneData);
                                        };
                                        break;
                                    default:
                                        // An empty OK label with Close as the cancel label leaves
                                        // only a way to close; changeSceneAction stays null.
                                        ok = string.Empty;
                                        cancel = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Close);
                                        break;
                                };
                                var jumpPopup = PopupManager.Instance.CreateDefaultDialog();
                                jumpPopup.OpenYesNo(title, m_Message, ok, cancel, true)
                                    .Subscribe(x =>
                                    {
                                        // Only the result 1 runs the jump; every other result only
                                        // dismisses the popup.
                                        if (x == 1)
                                        {
                                            if (changeSceneAction != null)
                                            {
                                                changeSceneAction();
                                            }
                                        }
                                    });
                                break;
                            case OpenType.LevelDeficit:
                                // When the node has a positive LimitNum the message uses the text
                                // that includes that limit; otherwise it shows only the level and
                                // the reward name.
                                var limitText = node.LimitNum > 0 ? string.Format(LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.OpenConditionLimit), node.SkillTreeData.OpenLevel, node.LimitNum, GetRewardName(node.SkillTreeData))
                                                                  : string.Format(LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.OpenCondition), node.SkillTreeData.OpenLevel, GetRewardName(node.SkillTreeData));
                                var openConditionPopup = PopupManager.Instance.CreateDefaultDialog();
                                openConditionPopup.OpenYesNo(LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.SkillTree.OpenConditionTitle), limitText, LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Yes), LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.No), false)
                                    .Subscribe(x =>
                                    {
                                        // Yes goes to the card details screen, the same jump that
                                        // illustration rewards use.
                                        if (x == 1)
                                        {
                                            var sceneData = new CardDetailsData(cardID, Scenes.CardDetails);
                                            ChangeChildScene(Scenes.CardDetails, sceneData);
                                        }
                                    },
                                    () =>
                                    {
                                        // The dialog object is destroyed once its result stream
                                        // completes.
                                        Destroy(openConditionPopup.gameObject);
                                    })
                                    .AddTo(this);
                                break;
                        }
                    })
                    .AddTo(this);
            }

            // スターダスト用の初期化
            SetItem(data.StardustList);
            starDustSetting.InitStarDust(stardustList);
        }

        /// <summary>
        /// スキルツリー開放リクエスト
        /// </summary>
        /// <param name="node">開放ノード</param>
        /// <param name="isStardust">スターダスト使用</param>
        void RequestSkillTreeOpen(SkillTreeNode node, bool isStardust)
        {
            // More than one entry means unopened predecessors lie on the path, so the bulk request
            // opens the whole chain at once.
            if (openDataList.Count > 1)
            {
                VELBEVEX.Network.CardSkillTreeBulkOpen cardSkillTreeBulkOpen = new VELBEVEX.Network.CardSkillTreeBulkOpen(cardID, node.SkillTreeData.PanelID, isStardust);
                cardSkillTreeBulkOpen.OnRequestAsObservable()
                                     .Subscribe(nwData =>
                                     {
                                         // Walks back from the tapped panel's predecessor, playing
                                         // the open effect on each unopened panel of the path.
                                         var prevPanelID = node.SkillTreeData.PanelData.PrevPanelID;
                                         // Plays at most five predecessor effects, one for each
                                         // path entry after the first; for example, a path of
                                         // three entries plays two.
                                         for (int i = 1; i < 6; i++)
                                         {
                                             if (openDataList.Count > i)
                                             {
                                                 // Indexing by PanelID - 1 assumes the node at index
                                                 // i has PanelID i + 1.
                                                 skillTreeStage.SkillTreeNodes[prevPanelID - 1].PlayOpenEffectAsObservable()
                                                               .Subscribe()
                                                               .AddTo(this);
                                                 prevPanelID = skillTreeStage.SkillTreeNodes[prevPanelID - 1].SkillTreeData.PanelData.PrevPanelID;
                                             }
                                         }
                                         CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_KAOHOU.ToString());
                                         // tapPreevintion is set active while the tapped node's
                                         // effect plays and hidden again in the completion
                                         // callback.
                                         tapPreevintion.SetActive(true);
                                         node.PlayOpenEffectAsObservable()
                                             .Subscribe(_ =>
                                             {
                                                    
                                             },
                                             () =>
                                             {
                                                 tapPreevintion.SetActive(false);
                                                 // The response is applied only once the tapped
                                                 // node's effect completes, so the panel states do
                                                 // not change while it plays.
                                                 if (VELBEVEX.Network.NetworkManager.Config.IsConnectServer)
                                                 {
                                                     // Updates panel states and card data before the
                                                     // reward popup opens, as the following comment
                                                     // requires.
                                                     SkillTreeBulkOpen(nwData.ResponseData);
                                                     // ポップアップのデータがおかしくならないように先に呼ぶ
                                                     PopupManager.Instance.OpenRewardPopup(nwData.ResponseData.PanelOpenRewardList);
                                                 }
                                                 else
                                                 {
                                                     // Without a server connection only the tapped panel
                                                     // is set Open locally and its direct successors
                                                     // Openable.
                                                     ChangeOpenType(node.SkillTreeData.PanelID);
                                                 }
                                             })
                                             .AddTo(this);
                                     })
                                     .AddTo(this);
            }
            else
            {
                // A single-entry path means the tapped panel's predecessor is already open or it
                // has none, so only this panel is opened.
                VELBEVEX.Network.CardSkillTreeOpen cardSkillTreeOpen = new VELBEVEX.Network.CardSkillTreeOpen(cardID, node.SkillTreeData.PanelID, isStardust);
                cardSkillTreeOpen.OnRequestAsObservable()
                                 .Subscribe(nwData =>
                                 {
                                     // Unlike the bulk branch, tapPreevintion is shown before the
                                     // sound plays.
                                     tapPreevintion.SetActive(true);
                                     CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_KAOHOU.ToString());
                                     node.PlayOpenEffectAsObservable()
                                         .Subscribe(_ =>
                                         {
                                                    
                                         },
                                         () =>
                                         {
                                             tapPreevintion.SetActive(false);
                                             if (VELBEVEX.Network.NetworkManager.Config.IsConnectServer)
                                             {
                                                 // Applies the response to the stage, card,
                                                 // character, stardust and star data before the
                                                 // reward popup opens.
                                                 SkillTreeOpen(nwData.ResponseData);
                                                 // ポップアップのデータがおかしくならないように先に呼ぶ
                                                 PopupManager.Instance.OpenRewardPopup(nwData.ResponseData.PanelOpenReward, node.SkillTreeData.PanelData.RewardValue);
                                             }
                                             else
                                             {
                                                 ChangeOpenType(node.SkillTreeData.PanelID);
                                             }
                                         })
                                         .AddTo(this);
                                 })
                                 .AddTo(this);
            }
        }

        /// <summary>
        /// Yields each enumerator in turn, so when run as a coroutine Unity runs them one after
        /// another as nested routines.
        /// </summary>
        IEnumerator PopupListPlay(List<IEnumerator> popupList)
        {
            foreach (var popup in popupList)
            {
                yield return popup;
            }
        }

        /// <summary>
        /// 開放する必要のあるパネルの検索
        /// </summary>
        /// <param name="panelID"></param>
        void SeachOpenDataList(int panelID)
        {
            // Clears the line highlight left on the previous path before a new path is built.
            if (openDataList.Count > 0)
            {
                foreach (var data in openDataList)
                {
                    skillTreeStage.SkillTreeNodes[data.PanelID - 1].SetLineType(false);
                }
            }

            // Emptied and refilled on every tap, so openDataList describes only the most recently
            // tapped panel.
            openDataList.Clear();

            // 自分自身　※データはここでのみ使用
            openDataList.Add(skillTreeStage.SkillTreeNodes[panelID - 1].SkillTreeData);

            // A PrevPanelID of 0 or less marks a panel with no predecessor.
            int prevID = skillTreeStage.SkillTreeNodes[panelID - 1].SkillTreeData.PanelData.PrevPanelID;
            if (prevID <= 0)
            {
                // A root panel unlocks alone, so the line is shown with the multi-panel flag off.
                skillTreeStage.SkillTreeNodes[panelID - 1].SetLineType(true, false);
                return;
            }

            // Climbs PrevPanelID links until it reaches a root or an opened panel; for example,
            // tapping 7 whose predecessor 5 is unopened and whose next predecessor 3 is open gives
            // the list 7, 5.
            while (prevID > 0 && skillTreeStage.SkillTreeNodes[prevID - 1].SkillTreeData.OpenType != OpenType.Open)
            {
                openDataList.Add(skillTreeStage.SkillTreeNodes[prevID - 1].SkillTreeData);
                prevID = skillTreeStage.SkillTreeNodes[prevID - 1].SkillTreeData.PanelData.PrevPanelID;
            }

            // パネルIDの若い順に並び直し
            openDataList.Sort((SkillTreeData a, SkillTreeData b) =>
            {
                // Sorting by ascending PanelID turns the example above into 5, 7.
                return a.PanelID - b.PanelID;
            });

            // The second argument is true only when the path spans several panels, which is also
            // the case that later sends the bulk request.
            skillTreeStage.SkillTreeNodes[panelID - 1].SetLineType(true, openDataList.Count > 1);
        }

        /// <summary>
        /// スキルツリー開放APIの情報を更新
        /// </summary>
        /// <param name="data">開放した情報</param>
        void SkillTreeOpen(VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData data)
        {
            // Sets the opened panel's state from the server instead of assuming Open.
            ChangeOpenType(data.PanelId, (OpenType)data.OpenType);

            // ※サーバー側で配列は上限処理を全く行っていないのでnull落ちしないように上限の確認必須
            if (data.NextPanelList != null && data.NextPanelList.Length > 0)
            {
                // Applies the state the server sends for each successor panel.
                for (int i = 0; i < data.NextPanelList.Length; i++)
                {
                    ChangeOpenType(data.NextPanelList[i].NextPanelId, (OpenType)data.NextPanelList[i].NextOpenType);
                }
            }

            // Rebuilt from the updated nodes so the shortcuts reflect the new open states.
            shortcutController.SetShortcut(skillTreeStage.SkillTreeNodes);

            // The reward type decides which local data is refreshed; the popup showing the reward
            // opens afterwards in the caller.
            switch ((SkillTreeItemType)data.PanelOpenReward.RewardType)
            {
                case SkillTreeItemType.Active:
                case SkillTreeItemType.Stylish:
                case SkillTreeItemType.Elegant:
                    // パラメーター更新
                    if (data.CardResult != null)
                    {
                        // The three parameter rewards all refresh the card's stats from CardResult
                        // when it is present.
                        UpdateCardData(data.CardResult);
                    }
                    break;

                case SkillTreeItemType.IllustChanged:
                    // 立ち絵が開放した場合はチェック
                    if (data.PanelOpenReward.RewardType == 4)
                    {
                        // カードの再取得呼び出し
                        SingletonMonoBehaviour<CardManager>.Instance.GetIllustChanged(cardID);

                        // リソース更新
                        cardInfoSetting.UpdateCardResourceData(cardID);
                    }
                    break;

                case SkillTreeItemType.KillerTrick:
                    if (data.KillerTrickResult != null)
                    {
                        // The new killer trick is added for the character ID the response names.
                        SingletonMonoBehaviour<CharacterManager>.Instance.AddKillerTrick(data.KillerTrickResult.GetKillerTrick, (CharacterID)data.KillerTrickResult.CharacterId);
                    }
                    break;

                case SkillTreeItemType.Coustume:
                    // A costume is added only when the result, its costume and a non-zero costume
                    // ID are all present.
                    if (data.CostumeResult != null && data.CostumeResult.GetCostume != null && data.CostumeResult.GetCostume.CostumeId != 0)
                    {
                        SingletonMonoBehaviour<CharacterManager>.Instance.AddCostume(data.CostumeResult.GetCostume, (CharacterID)data.CostumeResult.CharacterId);
                    }
                    break;
            }

            // スキルツリー開放進捗のデータ更新
            SingletonMonoBehaviour<CardManager>.Instance.UpdateSkillTreeOpenRate(cardID, data);

            // スキルツリー開放進捗更新
            cardInfoSetting.UpdateSkillTreeRate(data.SkillTreeOpenRate);

            // 完了マーク更新
            complete.gameObject.SetActive(data.SkillTreeOpenRate >= maxOpenRate);

            // Rebuilds stardustList and passes it to the open dialog before the stardust display
            // is refreshed.
            SetItem(data.StardustList);

            // スターダストリスト更新
            starDustSetting.SetStarDust(stardustList);

            // スターバリュー値更新
            UserMaster.UserData.SetStarValue(data.UserData.FreeStarValue, data.UserData.PaidStarValue);
            // Turns the menu's star value display on so the new amounts are shown.
            MenuController.CommonParamsControl.ActiveStarValue(true);
        }

        /// <summary>
        /// スキルツリー一括開放開放APIの情報を更新
        /// </summary>
        /// <param name="data">開放した情報</param>
        void SkillTreeBulkOpen(VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData data)
        {
            // Each panel the bulk request opened gets the state the server sends for it.
            if (data.OpenPanelList != null && data.OpenPanelList.Length > 0)
            {
                for (int i = 0; i < data.OpenPanelList.Length; i++)
                {
                    ChangeOpenType(data.OpenPanelList[i].PanelId, (OpenType)data.OpenPanelList[i].OpenType); 
                }
            }

            // ※サーバー側で配列は上限処理を全く行っていないのでnull落ちしないように上限の確認必須
            if (data.NextPanelList != null && data.NextPanelList.Length > 0)
            {
                // Then each newly reachable successor gets its state.
                for (int i = 0; i < data.NextPanelList.Length; i++)
                {
                    ChangeOpenType(data.NextPanelList[i].NextPanelId, (OpenType)data.NextPanelList[i].NextOpenType);
                }
            }

            // Rebuilt after both lists so the shortcuts reflect the whole chain.
            shortcutController.SetShortcut(skillTreeStage.SkillTreeNodes);

            // Several parameter rewards in one bulk open share a single CardResult, so the stats
            // are applied at most once.
            var cardUpdate = false;
            // Each reward in the list is handled in turn; illustration, killer trick and costume
            // rewards run once per matching entry.
            foreach (var reward in data.PanelOpenRewardList)
            {
                switch ((SkillTreeItemType)reward.RewardType)
                {
                    case SkillTreeItemType.Active:
                    case SkillTreeItemType.Stylish:
                    case SkillTreeItemType.Elegant:
                        // パラメーター更新
                        if (data.CardResult != null && !cardUpdate)
                        {
                            UpdateCardData(data.CardResult);
                            cardUpdate = true;
                        }
                        break;

                    case SkillTreeItemType.IllustChanged:
                        // 立ち絵が開放した場合はチェック
                        if (reward.RewardType == 4)
                        {
                            // カードの再取得呼び出し
                            SingletonMonoBehaviour<CardManager>.Instance.GetIllustChanged(cardID);

                            // リソース更新
                            cardInfoSetting.UpdateCardResourceData(cardID);
                        }
                        break;

                    case SkillTreeItemType.KillerTrick:
                        if (data.KillerTrickResult != null)
                        {
                            // Killer trick and costume results come from single fields of the
                            // response, not from the reward entry.
                            SingletonMonoBehaviour<CharacterManager>.Instance.AddKillerTrick(data.KillerTrickResult.GetKillerTrick, (CharacterID)data.KillerTrickResult.CharacterId);
                        }
                        break;

                    case SkillTreeItemType.Coustume:
                        if (data.CostumeResult != null && data.CostumeResult.GetCostume != null && data.CostumeResult.GetCostume.CostumeId != 0)
                        {
                            SingletonMonoBehaviour<CharacterManager>.Instance.AddCostume(data.CostumeResult.GetCostume, (CharacterID)data.CostumeResult.CharacterId);
                        }
                        break;
                }
            }

            // スキルツリー開放進捗のデータ更新
            SingletonMonoBehaviour<CardManager>.Instance.UpdateSkillTreeOpenRate(cardID, data);

            // スキルツリー開放進捗更新
            cardInfoSetting.UpdateSkillTreeRate(data.SkillTreeOpenRate);

            // 完了マーク更新
            complete.gameObject.SetActive(data.SkillTreeOpenRate >= maxOpenRate);
            
            // Rebuilds the stardust list from the bulk response before the display is refreshed.
            SetItem(data.StardustList);

            // スターダストリスト更新
            starDustSetting.SetStarDust(stardustList);

            // スターバリュー値更新
            UserMaster.UserData.SetStarValue(data.UserData.FreeStarValue, data.UserData.PaidStarValue);
            // Shows the star value display after the bulk update.
            MenuController.CommonParamsControl.ActiveStarValue(true);
        }

        /// <summary>
        /// 開放するパネルのタイプ変更
        /// </summary>
        /// <param name="panelID"></param>
        /// <param name="type"></param>
        void ChangeOpenType(int panelID, OpenType type)
        {
            // Searches every node by PanelID instead of indexing, so the node's position in the
            // array does not matter here; each match is updated.
            for (int i = 0; i < skillTreeStage.SkillTreeNodes.Length; i++)
            {
                if (skillTreeStage.SkillTreeNodes[i].SkillTreeData.PanelID == panelID)
                {
                    skillTreeStage.UpDateOpenType(i, type);
                }
            }
        }

        /// <summary>
        /// 開放するパスの選択時にフェード
        /// </summary>
        /// <param name="isSelect"></param>
        public void SelectPanelsLine(bool isSelect)
        {
            // Only the panels in the current path change their line highlight.
            foreach (var openData in openDataList)
            {
                skillTreeStage.SkillTreeNodes[openData.PanelID - 1].SetLineType(isSelect);
            }

            // The shortcut list is hidden while a path is selected and shown again when it is
            // cleared.
            if (isSelect)
            {
                shortcutController.Close();
            }
            else
            {
                shortcutController.Open();
            }
        }

        /// <summary>
        /// カード情報更新
        /// </summary>
        /// <param name="data"></param>
        void UpdateCardData(VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData.CardResultData data)
        {
            // Stores the new stats on the card in the manager, then shows them on the card panel.
            SingletonMonoBehaviour<CardManager>.Instance.UpdateSkillTreeData(cardID, data);
            cardInfoSetting.UpdateStatus(data.Active, data.Stylish, data.Elegant);
        }

        /// <summary>
        /// Same steps for the bulk response's CardResultData type.
        /// </summary>
        void UpdateCardData(VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData.CardResultData data)
        {
            SingletonMonoBehaviour<CardManager>.Instance.UpdateSkillTreeData(cardID, data);
            cardInfoSetting.UpdateStatus(data.Active, data.Stylish, data.Elegant);
        }

        /// <summary>
        /// 開放するパネルのタイプを開放済みに変更(※解放パネルの隣接パネルを開放可能パネルに変更)
        /// </summary>
        /// <param name="panelID"></param>
        void ChangeOpenType(int panelID)
        {
            // Used when there is no server connection: one pass over all nodes opens the panel and
            // marks every direct successor Openable.
            for (int i = 0; i < skillTreeStage.SkillTreeNodes.Length; i++)
            {
                if (skillTreeStage.SkillTreeNodes[i].SkillTreeData.PanelID == panelID)
                {
                    //解放したパネルの状態を[解放済み]にする
                    skillTreeStage.UpDateOpenType(i, OpenType.Open);
                }

                // A successor is any node whose PrevPanelID equals the opened panel; several nodes
                // can match, and each becomes Openable.
                if (skillTreeStage.SkillTreeNodes[i].SkillTreeData.PanelData.PrevPanelID == panelID)
                {
                    //解放したパネルの隣りのパネルの状態を[解放可能]にする
                    skillTreeStage.UpDateOpenType(i, OpenType.Openable);
                }
            }
        }

        /// <summary>
        /// スターダスト所持データを設定
        /// </summary>
        /// <param name="itemDataArray"></param>
        void SetItem(VELBEVEX.Network.Common.ItemData[] itemDataArray)
        {
            // Cleared first, so the list holds only the items from the latest response.
            stardustList.Clear();
            foreach (var data in itemDataArray)
            {
                var itemData = new ItemData(data);
                stardustList.Add(itemData);
            }

            // The open dialog gets the same list instance that the stardust display uses.
            skillTreeOpen.SetItem(stardustList);
        }

        /// <summary>
        /// リワード名取得
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        string GetRewardName(SkillTreeData data)
        {
            // The reward type's display name is fetched from the shared manager; the switch below
            // decides how it is combined.
            var rewardName = SingletonMonoBehaviour<SkillTreeManager>.Instance.GetRewardTypeName(data.PanelData.RewardType);

            switch (data.PanelData.RewardType)
            {
                case RewardType.Active:
                case RewardType.Stylish:
                case RewardType.Elegant:
                    // Parameter rewards show the amount; for example, a RewardValue of 5 gives the
                    // type name followed by " + 5".
                    return $"{rewardName} + {data.PanelData.RewardValue}";

                case RewardType.IllustChange:
                    // Illustration rewards show only the reward name.
                    return $"{data.PanelData.RewardName}";
            }
            // Every other type shows the type name, a colon and the reward name.
            return $"{rewardName} : {data.PanelData.RewardName}";
        }

        /// <summary>
        /// シナリオデータのキー名取得
        /// </summary>
        /// <param name="storyType">ストーリータイプ</param>
        /// <param name="storyNumber">シナリオ番号</param>
        /// <returns></returns>
        string GetScenarioDataName(StoryType storyType, int storyNumber)
        {
            // Keys pad the character ID and story number to three digits each, prefixed by story
            // type.
            string scenarioData = string.Empty;
            switch (storyType)
            {
                case StoryType.KillerTrickStory:
                    // For example, character 12 with story 3 gives ki012_003.
                    scenarioData = string.Format("ki{0:D3}_{1:D3}", characterID, storyNumber);
                    break;

                case StoryType.ProgressStory:
                    scenarioData = string.Format("pr{0:D3}_{1:D3}", characterID, storyNumber);
                    break;

                default:
                    // Card stories and every other type not listed use the ch prefix, for example
                    // ch012_003.
                    scenarioData = string.Format("ch{0:D3}_{1:D3}", characterID, storyNumber);
                    break;
            }
            return scenarioData;
        }

        private void OnDestroy()
        {
            // Drops references to the path entries before the list itself is released.
            for (int i = 0; i < openDataList.Count; i++)
            {
                openDataList[i] = null;
            }
            openDataList.Clear();
            openDataList = null;

            // The same release is done for the stardust items.
            for (int i = 0; i < stardustList.Count; i++)
            {
                stardustList[i] = null;
            }
            stardustList.Clear();
            stardustList = null;

            // The shared skill tree manager is released together with this screen.
            SkillTreeManager.Release();
        }
        #endregion
    }

    /// <summary>
    /// スキルツリーデータ
    /// </summary>
    public class SkillTreeData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        public SkillTreeData(VELBEVEX.Network.CardSkillTreeInfo.ResponseBody.BasicData.SkillTreeData data)
        {
            // Copies the server record, casting its numeric open state to OpenType.
            PanelID = data.PanelId;
            OpenType = (OpenType)data.OpenType;
            OpenLevel = data.OpenLevel;
            // Wraps the raw panel data that supplies the reward type, reward value, story data and
            // predecessor link.
            PanelData = new PanelData(data.SkillTreePanel);

            // The array has one entry per needed-open record, converted in the same order.
            SkillTreeOpenData = new SkillTreeOpenData[data.SkillTreeNeedOpenList.Length];
            for (int i = 0; i < data.SkillTreeNeedOpenList.Length; i++)
            {
                SkillTreeOpenData[i] = new SkillTreeOpenData(data.SkillTreeNeedOpenList[i]);
            }

            // Free star count needed to open this panel, copied as is.
            NeedStarValue = data.NeedStarValue;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~SkillTreeData()
        {
            // The finalizer drops the references to the panel data and each open requirement.
            PanelData = null;

            for (int i = 0; i < SkillTreeOpenData.Length; i++)
            {
                SkillTreeOpenData[i] = null;
            }
            SkillTreeOpenData = null;
        }

        /// <summary>
        /// スキルツリー ID
        /// </summary>
        public int PanelID { get; set; }

        /// <summary>
        /// パネル開放状態
        /// </summary>
        public OpenType OpenType { get; set; }

        /// <summary>
        /// 1つ開放で必要な開放レベル
        /// </summary>
        public int OpenLevel { get; set; }

        /// <summary>
        /// パネルデータ
        /// </summary>
        public PanelData PanelData { get; set; }

        /// <summary>
        /// 開放で必要なパネルのリスト時
        /// </summary>
        public SkillTreeOpenData[] SkillTreeOpenData { get; set; }

        /// <summary>
        /// 必要なフリースターの数
        /// </summary>
        public int NeedStarValue { get; set; }
    }
}

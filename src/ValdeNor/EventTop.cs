/*
 * Drives the event top screen: it fetches the event's state from the server, either plays the
 * event story at once or lays out the screen for a point, ranking or exchange event, and then
 * loads the event's asset bundle for the background and rule images. Init calls SetEventData,
 * whose request completion chains InitEventData, which waits for every reward or exchange item
 * icon, into AssetBundleLoad before base.Init runs. Fields such as eventData, ruleSprites and
 * rewardCellList are filled along this chain and read later by the buttons, popups and reward
 * rotation. EventStatus 2 enables the dance button and hides the finish marker; other values show
 * the end state.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections.Generic;
using SceneManage.Scene;
using Game;
using VELBEVEX.Network;
using VELBEVEX.AssetBundle;
using ValdeNor.UI;
using ValdeNor.Story;
using ValdeNor.Item;

namespace ValdeNor
{
    namespace Menu
    {
        /// <summary>
        /// イベントトップ
        /// </summary>
        public partial class EventTop : MenuChildScene
        {

            [SerializeField] private GameObject pointObj;               // ポイント報酬獲得かランキング報酬獲得かランキングに交換に表示するオブジェクト
            [SerializeField] private GameObject rankingObj;
            [SerializeField] private GameObject exchangeObj;

            // Top画面
            [SerializeField] private Button danceButton;                // ダンス育成
            [SerializeField] private Button ruleButton;                 // ルール
            [SerializeField] private Button storyButton;                // ストーリー
            [SerializeField] private Button eventMissionButton;         // イベントミッション
            [SerializeField] private GameObject eventFinishObj;         // 終了表示
            [SerializeField] private GameObject unreadNotiveSign;       // 未読通知サイン
            [SerializeField] private Image backgroundImage;             // 背景
            [SerializeField] private Text durationText;                 // イベント期間
            [SerializeField] private Button pointButton;                // ポイント報酬ボタン
            [SerializeField] private Text pointText;                    // イベントポイント
            [SerializeField] private GameObject pointRewardObj;         // ポイント報酬獲得
            [SerializeField] private Text nextRewardPointText;          // 次の報酬獲得まで必要なイベントポイント
            [SerializeField] private Text pointRewardFinishText;        // 報酬獲得終了テキスト
            [SerializeField] private NextRewardCell nextRewardCell;     // 次の報酬の獲得アイテム
            [SerializeField] private Transform nextRewardParent;        // 次の報酬セルの親
            private List<NextRewardCell> rewardCellList = new List<NextRewardCell>();   // 次の報酬セルのリスト
            [SerializeField] private Button rankingButton;              // ランキング順位ボタン
            [SerializeField] private Button rankingRewardButton;        // ランキング報酬ボタン
            [SerializeField] private Text rankingText;                  // ランキング順位
            [SerializeField] private Button exchangeButton;             // カード交換ボタン
            [SerializeField] private GameObject exchangeNextStoryObj;   // ストーリー解禁状態表示
            [SerializeField] private Image[] exchangeItemIcons;         // 必要アイテムのアイコン
            [SerializeField] private Text[] exchangeItemCountTexts;     // 交換可能回数
            [SerializeField] private Text winsCountText;                // カード交換必要勝利数
            [SerializeField] private Text nextStoryFinishText;          // ストーリー解禁終了表示テキスト

            // 子Prefab
            [SerializeField] private EventPointRewardPopup eventPointRewardPopupPrefab;         // ポイント報酬ポップアップPrefab
            [SerializeField] private EventRankingRewardPopup eventRankingRewardPopupPrefab;     // ランキング報酬ポップアップPrefab
            [SerializeField] private EventRankingPopup eventRankingPopupPrefab;                 // ランキングPrefab
            [SerializeField] private EventRulePopup eventRulePopupPrefab;                       // ルールPrefab
            [SerializeField] private EventConfirmationPopup eventConfirmationPopupPrefab;       // 報酬確認Prefab

            private EventInfo.ResponseBody.BasicData eventData;     // ネットワークのデータ
            private bool isLoadedItemIcon = false;                  // イベント交換アイテム読み込み確認用
            /// <summary>
            /// Taken from EventSceneData in SetEventData and used for every request, bundle path
            /// and child scene data built here.
            /// </summary>
            int eventId;                                            // イベントId
            EventSceneData eventSceneData;                          // イベント情報
            /// <summary>
            /// Set only when the scene data was taken from MenuController;
            /// ShowFirstReadingRewardPopup then shows eventSceneData.Reward.
            /// </summary>
            bool isReward;                                          // 報酬受取演出発生フラグ

            /// <summary>
            /// Filled in AssetBundleLoad and handed to each rule popup; if the bundle load fails it
            /// is never assigned.
            /// </summary>
            Sprite[] ruleSprites; // ルール画像

            public override void Init(Action initEndEvent = null)
            {
                SetEventData(initEndEvent);
            }

            /// <summary>
            /// イベントデータ
            /// </summary>
            private void SetEventData(Action initEndEvent = null)
            {
                // All three type panels start hidden; InitEventData turns on the ones for
                // EventType, and a ranking event shows both the ranking and point panels.
                pointObj.SetActive(false);
                rankingObj.SetActive(false);
                exchangeObj.SetActive(false);

                // This scene's own SceneData wins; MenuController's is the fallback and is copied
                // into sceneData so later reads see it. If neither holds EventSceneData, eventId
                // stays 0 and eventSceneData stays null.
                if (SceneData != null && SceneData is EventSceneData)
                {
                    eventSceneData = (EventSceneData)SceneData;
                    eventId = eventSceneData.EventId;
                }
                else if (MenuController.SceneData != null && MenuController.SceneData is EventSceneData)
                {
                    eventSceneData = (EventSceneData)MenuController.SceneData;
                    eventId = eventSceneData.EventId;
                    sceneData = MenuController.SceneData;

                    isReward = true;
                }
                // The response is stored in onNext and all screen setup happens in the completion
                // handler, so it works on the last received data.
                EventInfo eventInfo = new EventInfo(eventId);
                eventInfo.OnRequestAsObservable<EventInfo>()
                .Subscribe(nwData =>
                {
                    // Every later step reads this shared eventData.
                    eventData = nwData.ResponseData;
                }, ex =>
                {
                    // 通信エラー
                }, () =>
                {
                    // Status 2 with a non-zero story ID hands off to the story scene, and the rest
                    // of the setup, base.Init included, is skipped.
                    if (eventData.EventStatus == 2 && eventData.StoryId != 0)
                    {
                        // ストーリー再生
                        PlayEventScenario();
                        return;
                    }

                    // If the request fails, the empty error handler runs and this completion
                    // handler does not, so none of this setup happens.
                    durationText.text = eventData.Duration;
                    SetCommonButtons();

                    SetUIs();

                    // イベントデータの取得
                    InitEventData()
                .ContinueWith(_ =>
                {
                    // The asset load starts only after every item icon reports loaded, so the two
                    // steps run strictly one after the other.
                    return AssetBundleLoad();
                })
                .Subscribe(_ =>
                {
                    // initEndEvent is passed on only after both the icons and the bundle are done.
                    base.Init(initEndEvent);

                    // At least two cells are needed, since each rotation step fades one cell out
                    // and another in.
                    if (rewardCellList.Count > 1)
                    {
                        // 次の報酬の表示の切り替え開始
                        NextRewardRotation();
                    }

                    // Runs last, so any reward popup and the rule popup after it open over a fully
                    // set up screen.
                    ShowFirstReadingRewardPopup();
                })
                .AddTo(this);
                })
                .AddTo(this);
            }

            /// <summary>
            /// ストーリー再生
            /// </summary>
            private void PlayEventScenario()
            {
                // Example: event 7 gives the scenario ID "ev007_001"; D3 pads to three digits and
                // the second part is always 1. The title key joins the event and story IDs.
                var nextStoryData = new StorySceneData(StorySceneData.SelectMode.EventTop, Scenes.EventTop)
                {
                    ScenarioId = string.Format("ev{0:D3}_{1:D3}", eventData.EventId, 1),
                    SelectID = eventData.EventId,
                    StoryID = eventData.StoryId,
                    Title = string.Format("story_title_{0}_{1}", eventData.EventId, eventData.StoryId)
                };

                // 演出での報酬
                StoryEventPlay storyEventPlay = new StoryEventPlay(eventData.EventId, eventData.StoryId);
                // The scene change waits for this request so the story scene receives the reward
                // built from StoryReward; if no response arrives, no scene change happens here.
                storyEventPlay.OnRequestAsObservable<StoryEventPlay>()
                    .Subscribe(nwData =>
                    {
                        var reward = new RewardData(nwData.ResponseData.StoryReward);
                        nextStoryData.Reward = reward;
                        ChangeScene(Scenes.Story, null, nextStoryData);
                    }).AddTo(this);
            }

            /// <summary>
            /// 必要データの取得
            /// </summary>
            private IObservable<Unit> InitEventData()
            {
                // The watcher below may fire as soon as it subscribes, before SetEventData's
                // ContinueWith subscribes, so a ReplaySubject keeps the signal for it.
                var subject = new ReplaySubject<Unit>();
                // Each branch must eventually set isLoadedItemIcon, either at once or from its
                // icon load callbacks, for this observable to emit.
                if (eventData.EventType == 1)
                {
                    // ポイント報酬
                    SetPointEventData();
                }
                else if (eventData.EventType == 2)
                {
                    // ランキング報酬
                    SetRankingEventData();
                }
                else if (eventData.EventType == 3)
                {
                    // 交換会
                    SetExchangeEventData();
                }

                // Same flag polling as the rule popup: watched each frame, and the first true
                // value emits and completes the subject.
                this.ObserveEveryValueChanged(_ => isLoadedItemIcon)
                    .Where(_flag => _flag)
                    .Take(1)
                    .Subscribe(__ =>
                    {
                        subject.OnNext(Unit.Default);
                        subject.OnCompleted();
                    })
                    .AddTo(this);

                return subject.AsObservable();
            }

            /// <summary>
            /// アセットバンドルロード
            /// </summary>
            private IObservable<Unit> AssetBundleLoad()
            {
                var subject = new Subject<Unit>();

                AssetLoader.LoadAsObservable<EventAssetData>
                    (AssetPath.EventAssetBundlePath(eventId),
                    AssetPath.EventAssetDataPath(eventId))
                    .Subscribe(
                    data =>
                    {
                        // 背景画像
                        backgroundImage.sprite = eventData.EventStatus == 2 ? data.Background : data.EndBackground;
                        // ルール画像
                        ruleSprites = new Sprite[data.RuleSprites.Length];
                        // A new array receives the bundle's sprites, so later rule popups read
                        // this screen's own array. The background above uses Background for status
                        // 2 and EndBackground for any other status.
                        data.RuleSprites.CopyTo(ruleSprites, 0);

                        // 終了処理へ
                        subject.OnNext(Unit.Default);
                        subject.OnCompleted();
                    },
                    ex =>
                    {
                        // 背景の設定
                        backgroundImage.sprite = null;
                        backgroundImage.color = Color.white;

                        // 終了処理へ
                        subject.OnNext(Unit.Default);
                        // A failed load still emits and completes, so initialization goes on with
                        // a cleared, white background and ruleSprites left unassigned.
                        subject.OnCompleted();
                    })
                    .AddTo(this);

                return subject.AsObservable();
            }

            // 各ボタンの処理

            /// <summary>
            /// 共通ボタンの状態
            /// </summary>
            private void SetCommonButtons()
            {
                // Only status 2 leaves the dance button usable and hides the finish marker; the
                // unread sign is set only then, so for other statuses it keeps whatever state it
                // already had.
                bool interactableFlg = eventData.EventStatus == 2 ? true : false;
                danceButton.interactable = interactableFlg;
                eventFinishObj.SetActive(!interactableFlg);

                if (interactableFlg)
                {
                    unreadNotiveSign.SetActive(eventData.IsStoryUnread);
                }
            }

            /// <summary>
            /// ダンス育成ボタン
            /// </summary>
            private void OnClickDanceButton(Unit _)
            {
                // The event ID travels in new scene data so the team select scene knows which
                // event it serves.
                EventSceneData teamSelectData = new EventSceneData(eventId, Scenes.TeamSelect, null);
                ChangeChildScene(Scenes.TeamSelect, teamSelectData);
            }

            /// <summary>
            /// ルールボタン
            /// </summary>
            private void OnClickRuleButton(Unit _)
            {
                ShowEventRulePopup();
            }

            /// <summary>
            /// ストーリーボタン
            /// </summary>
            private void OnClickStoryButton(Unit _)
            {
                var storySelectData = new StorySceneData(StorySceneData.SelectMode.EventScenario, Scenes.StorySelect)
                {
                    SelectID = eventId
                };
                // Story select opens in event scenario mode with this event's ID as SelectID.
                ChangeChildScene(Scenes.StorySelect, storySelectData);
            }

            /// <summary>
            /// イベントミッションボタン
            /// </summary>
            private void OnClickEventMissionButton(Unit _)
            {
                EventSceneData missionData = new EventSceneData(eventId, Scenes.EventMission, null);
                // Same pattern as the dance button, carrying the event ID to the mission scene.
                ChangeChildScene(Scenes.EventMission, missionData);
            }

            /// <summary>
            /// ポイント報酬ボタン
            /// </summary>
            private void OnClickPointButton(Unit _)
            {
                ShowPointRewardPopup();
            }

            /// <summary>
            /// ランキング報酬ボタン
            /// </summary>
            private void OnClickRankingRewardButton(Unit _)
            {
                // The popup is opened directly, and its dialog object is destroyed when Open
                // completes; ShowRankingRewardPopup is the path that fetches the reward list
                // first.
                PopupAnimatorCustom animatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(eventRankingRewardPopupPrefab);
                EventRankingRewardPopup rankingRewardPopup = (EventRankingRewardPopup)animatorCustom.Popup;
                rankingRewardPopup.Open(false)
                    .Subscribe(x =>
                    {
                        return;
                    }, () =>
                    {
                        Destroy(animatorCustom.gameObject);
                    })
                    .AddTo(this);
            }

            /// <summary>
            /// ランキング順位ボタン
            /// </summary>
            private void OnClickRankingButton(Unit _)
            {
                ShowRankingPopup();
            }

            /// <summary>
            /// カード交換ボタン
            /// </summary>
            private void OnClickExchangeButton(Unit _)
            {
                // No scene data is passed, so the exchange scene gets no event ID from here.
                ChangeChildScene(Scenes.EventExchange, null);
            }

            /// <summary>
            /// ポイントイベント時の情報設定
            /// </summary>
            private void SetPointEventData()
            {
                // A ranking event reaches here too, through SetRankingEventData, so this also
                // shows the point panel for ranking events.
                pointObj.SetActive(true);
                exchangeNextStoryObj.SetActive(false);

                pointButton.gameObject.SetActive(true);

                pointText.text = eventData.PointEvent.EventPoint.ToString();

                // The template cell is hidden; the clones made below are shown or hidden one by
                // one.
                nextRewardCell.gameObject.SetActive(false);
                // Cells are built only for status 2 with at least one next reward and a positive
                // next threshold; otherwise the else branch sets the loaded flag at once, since no
                // icons need loading.
                if (eventData.EventStatus == 2 && eventData.PointEvent.NextAvailableRewardList.Length > 0 && eventData.PointEvent.NextRewardPoint > 0)
                {
                    int endCount = 0;
                    pointRewardObj.SetActive(true);
                    // Example: next reward at 500 points with 320 earned shows 180.
                    int nextPoint = eventData.PointEvent.NextRewardPoint - eventData.PointEvent.EventPoint;
                    nextRewardPointText.text = nextPoint.ToString();

                    for(int i = 0; i < eventData.PointEvent.NextAvailableRewardList.Length; i++)
                    {
                        var item = Instantiate(nextRewardCell, nextRewardParent);
                        rewardCellList.Add(item);
                        // Only the first cell starts visible; NextRewardRotation cycles through
                        // the others.
                        item.gameObject.SetActive(i == 0);

                        item.Initialize(this, eventData.PointEvent.NextAvailableRewardList[i].ItemId, eventData.PointEvent.NextAvailableRewardList[i].ItemType, eventData.PointEvent.NextAvailableRewardList[i].ItemName, eventData.PointEvent.NextAvailableRewardList[i].AddCount, () =>
                        {
                            endCount++;
                            // The count is compared with the list length, so the flag flips on the
                            // last icon callback, whatever order they arrive in.
                            if(endCount == eventData.PointEvent.NextAvailableRewardList.Length)
                            {
                                isLoadedItemIcon = true;
                            }
                        });
                    }
                }
                else
                {
                    // In this branch status 2 shows the reward area with its finish text; any
                    // other status hides both.
                    bool rewardFinishFlag = eventData.EventStatus == 2;
                    pointRewardObj.SetActive(rewardFinishFlag);
                    pointRewardFinishText.gameObject.SetActive(rewardFinishFlag);
                    // The interpolation formats the constant 0, so the text always reads "0".
                    nextRewardPointText.text = $"{0}";
                    isLoadedItemIcon = true;
                }
            }

            /// <summary>
            /// ランキングイベント時の情報設定
            /// </summary>
            private void SetRankingEventData()
            {
                rankingObj.SetActive(true);
                // The rank is read from PointEvent.RankingEvent, so a ranking event depends on the
                // point data as well.
                rankingText.text = eventData.PointEvent.RankingEvent.RankOrder.ToString();

                rankingButton.gameObject.SetActive(true);
                rankingRewardButton.gameObject.SetActive(true);

                // Point setup runs last and is what sets isLoadedItemIcon for a ranking event.
                SetPointEventData();
            }

            /// <summary>
            /// カード交換時の情報設定
            /// </summary>
            private void SetExchangeEventData()
            {
                exchangeObj.SetActive(true);
                pointObj.SetActive(false);


                // The exchange button can be tapped only during the exchange period.
                exchangeButton.interactable = eventData.ExchangeEvent.IsExchangePeriod;

                int endCount = 0;
                // A positive victory count shows the wins still needed; zero or less hides that
                // display and shows the finish text instead.
                if (eventData.ExchangeEvent.NecessaryVictory > 0)
                {
                    exchangeNextStoryObj.SetActive(true);
                    winsCountText.text = eventData.ExchangeEvent.NecessaryVictory.ToString();
                }
                else
                {
                    exchangeNextStoryObj.SetActive(false);
                    nextStoryFinishText.gameObject.SetActive(true);
                }

                // exchangeItemIcons and exchangeItemCountTexts must have at least as many entries
                // as ExchangeItemList. With no items there are no icons to wait for.
                isLoadedItemIcon = eventData.ExchangeEvent.ExchangeItemList.Length == 0;
                for (int i = 0; i < eventData.ExchangeEvent.ExchangeItemList.Length; i++)
                {
                    exchangeItemCountTexts[i].text = eventData.ExchangeEvent.ExchangeItemList[i].ItemCount.ToString();
                    // Each icon's callback adds to endCount; example: with two items the flag
                    // flips on the second callback.
                    SetItemSprite(eventData.ExchangeEvent.ExchangeItemList[i].ItemId, eventData.ExchangeEvent.ExchangeItemList[i].ItemType, exchangeItemIcons[i], ItemManager.Instance.GetIconSize(ItemIconSize.Medium), () => 
                    {
                        endCount++;
                        if(eventData.ExchangeEvent.ExchangeItemList.Length == endCount)
                        {
                            isLoadedItemIcon = true;
                        }
                    });
                }
            }

            /// <summary>
            /// アイテムの画像反映
            /// </summary>
            public void SetItemSprite(int itemId, int itemType, Image itemIconImage, Vector2 size, Action endAction = null)
            {
                // サイズの設定
                itemIconImage.rectTransform.sizeDelta = size;

                // アイテムの画像
                ItemManager.Instance.LoadItemSprite(itemId, (ItemType)itemType, (Sprite iconSprite) =>
                {
                    // Colour is reset to white before the check, so the image shows untinted in
                    // both outcomes.
                    itemIconImage.color = Color.white;
                    // スプライトがなかった
                    if (iconSprite == null)
                    {
                        // A missing sprite clears the image but still runs endAction, so the load
                        // counters waiting on it still advance.
                        itemIconImage.sprite = null;
                        itemIconImage.color = Color.white;
                        if (endAction != null)
                        {
                            // 終了処理
                            endAction();
                        }
                        return;
                    }

                    // endAction runs after the sprite is assigned, so a counter that completes
                    // here sees the icon already in place.
                    itemIconImage.sprite = iconSprite;
                    if (endAction != null)
                    {
                        // 終了処理
                        endAction();
                    }
                });
            }

            // ポップアップ

            /// <summary>
            /// ポイント報酬ポップアップの表示
            /// </summary>
            private void ShowPointRewardPopup()
            {
                PopupAnimatorCustom animatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(eventConfirmationPopupPrefab);
                EventConfirmationPopup confirmationPopup = (EventConfirmationPopup)animatorCustom.Popup;
                // Open is subscribed only after Initialize emits, through ContinueWith, and the
                // dialog object is destroyed when Open completes.
                confirmationPopup.Initialize(eventId, eventData.EventType, 1)
                    .ContinueWith(_ =>
                    {
                        return confirmationPopup.Open(false);
                    })
                    .Subscribe(x =>
                    {
                        return;
                    }, ex =>
                    {
                        // Errors end the chain in this empty handler without reaching the
                        // completion handler.
                        return;
                    }, () =>
                    {
                        Destroy(animatorCustom.gameObject);
                    })
                    .AddTo(this);
            }

            /// <summary>
            /// ランキング報酬ポップアップ
            /// </summary>
            private void ShowRankingRewardPopup()
            {
                // Stays null if the request emits no data; the popup is built in the completion
                // handler so it receives the last response.
                EventRankingRewardList.ResponseBody.BasicData rankingRewardData = null;
                EventRankingRewardList rankingReward = new EventRankingRewardList();
                rankingReward.OnRequestAsObservable<EventRankingRewardList>()
                    .Subscribe(nwData =>
                    {
                        rankingRewardData = nwData.ResponseData;
                    }, () =>
                    {
                        PopupAnimatorCustom animatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(eventRankingRewardPopupPrefab);
                        EventRankingRewardPopup rankingPopup = (EventRankingRewardPopup)animatorCustom.Popup;
                        // As with the other popups, Open waits for Initialize and the dialog is
                        // destroyed when Open completes.
                        rankingPopup.Initialize(rankingRewardData)
                            .ContinueWith(_ =>
                            {
                                return rankingPopup.Open(false);
                            })
                            .Subscribe(x =>
                            {
                                return;
                            }, () =>
                            {
                                Destroy(animatorCustom.gameObject);
                            })
                            .AddTo(this);
                    })
                    .AddTo(this);
            }

            /// <summary>
            /// ランキングポップアップ
            /// </summary>
            private void ShowRankingPopup()
            {
                PopupAnimatorCustom animatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(eventRankingPopupPrefab);
                EventRankingPopup rankingPopup = (EventRankingPopup)animatorCustom.Popup;
                // Same chain as the other popups: Open waits for Initialize, then the dialog
                // object is destroyed on completion.
                rankingPopup.Initialize().ContinueWith(_ => rankingPopup.Open(false))
                    .Subscribe(x =>
                    {
                        return;
                    }, () =>
                    {
                        Destroy(animatorCustom.gameObject);
                    })
                    .AddTo(this);
            }

            /// <summary>
            /// ルールポップアップ
            /// </summary>
            private void ShowEventRulePopup()
            {
                PopupAnimatorCustom animatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(eventRulePopupPrefab);
                EventRulePopup rulePopup = (EventRulePopup)animatorCustom.Popup;
                // ruleSprites comes from AssetBundleLoad; the popup's Initialize signal gates
                // Open, so the rules are shown only after every page reports loaded.
                rulePopup.Initialize(ruleSprites)
                    .ContinueWith(_ =>
                    {
                        return rulePopup.Open(false);
                    })
                    .Subscribe(x =>
                    {
                        return;
                    }, () =>
                    {
                        Destroy(animatorCustom.gameObject);
                    })
                    .AddTo(this);
            }

            // イベント処理

            /// <summary>
            /// 初回報酬ポップアップの表示
            /// </summary>
            private void ShowFirstReadingRewardPopup()
            {
                // The reward popup appears only for status 2 when the data came from
                // MenuController, and its callback then opens the rule popup.
                if (eventData.EventStatus == 2 && isReward)
                {
                    Game.Require.DontDestroy<PopupManager>.Instance.OpenRewardPopup(eventSceneData.Reward, string.Empty, () =>
                    {
                        ShowEventRulePopup();
                    });
                }
            }

            /// <summary>
            /// 次の報酬の表示切り替え開始
            /// </summary>
            private void NextRewardRotation()
            {
                int rotationId = 0;
                int nextId = 1;
                // Every 4 seconds the current cell fades out and the next fades in.
                int rotationTime = 4;

                // AddTo binds the interval to this object, so it runs until the object is
                // destroyed.
                Observable.Interval(TimeSpan.FromSeconds(rotationTime))
                    .Subscribe(_ =>
                    {
                        rewardCellList[rotationId].FadeOut();
                        rewardCellList[nextId].FadeIn();
                        rotationId++;
                        nextId++;

                        // The two indices stay one apart, so at most one reaches the end on a
                        // tick; with three cells the pairs run (0,1), (1,2), (2,0) and then
                        // repeat.
                        if (rotationId >= rewardCellList.Count)
                        {
                            rotationId = 0;
                        }
                        else if (nextId >= rewardCellList.Count)
                        {
                            nextId = 0;
                        }
                    })
                    .AddTo(this);
            }
        }
    }
}

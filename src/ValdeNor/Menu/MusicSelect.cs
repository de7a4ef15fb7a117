/*
 * Runs the song-select menu that comes before a dance battle: the player picks a song and a
 * difficulty, and the code starts the battle. Init takes the team selection from the scene data,
 * restores the saved difficulty and requests the song list from the server. When that request
 * completes, the code wires the buttons, fills the circular scroll list and waits until every item
 * has loaded before it plays a preview and finishes init. Picking an item moves it to a fixed slot
 * and shows its missions. The transit button then checks the action cost, sends a DancePlay
 * request, builds the battle payload and plays a versus animation before the scene changes. The
 * shared state is selectWorksData, difficulty, isBusy and the static teamSelectData.
 */
using CommonEnums;
using CRI.Adx2;
using Game.Require;
using VELBEVEX;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using ValdeNor.LocalizeText;
using ValdeNor.DanceBattle;
using ValdeNor.Team;
using ValdeNor.UI;
using ValdeNor.User;
using SceneManage;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    using Random = UnityEngine.Random;

    /*! \class     MusicSelect
         *  \brief     次ダンスバトル内で使用される楽曲を選択する
         *  \attention なし
         *  \note      なし
        */
    public class MusicSelect : MenuChildScene
    {
        /// <summary>
        /// Cue name for the preview BGM; the D3 format pads the music id to three digits, so
        /// MusicId 7 gives BGM_SHICYOU_DANCE_007.
        /// </summary>
        private const string bgmFormat = "BGM_SHICYOU_DANCE_{0:D3}";

        /// <summary>
        /// Sound effect played each time the difficulty button cycles to the next difficulty.
        /// </summary>
        private const string difficultySelectSE = "SE_SYS_WORKS_MODE_SELECT";

        /// <summary>
        /// RequestMusicList puts two click handlers on this button: one re-syncs the picked song
        /// and the other starts the battle.
        /// </summary>
        [SerializeField]
        Button transitButton = default;

        [SerializeField]
        Button cancelButton = default;

        /// <summary>
        /// A click on the background does the same thing as the cancel button and returns the
        /// picked item to the list.
        /// </summary>
        [SerializeField]
        Button cancelBGButton = default;

        /// <summary>
        /// The target item of this list decides SelectIndex, and SetItem fills each reused item as
        /// it scrolls.
        /// </summary>
        [SerializeField]
        CircularScroll musicScrollList = default;

        [SerializeField]
        Button difficultyButton = default;

        /// <summary>
        /// One label for each difficulty, indexed by the difficulty's value; ChangeMusicDifficulty
        /// keeps only the matching label active.
        /// </summary>
        [SerializeField]
        Text[] difficultyTexts = default;

        /// <summary>
        /// Panel that is shown once a song is picked and hidden again by BackToWorksSelect.
        /// </summary>
        [SerializeField]
        GameObject readyDanceBattleObj = default;

        [SerializeField]
        GameObject adrenalineBurstImageObj = default;

        /// <summary>
        /// Fixed slot that the picked item is re-parented into, out of the scroll list.
        /// </summary>
        [SerializeField]
        GameObject targetParent = default;

        [SerializeField]
        Text autoOptionText;

        [SerializeField]
        GameObject autoOptionGameObject;

        /// <summary>
        /// Container for the mission rows that CreateMissionList instantiates from
        /// worksMissionPrefab.
        /// </summary>
        [SerializeField, Header("ミッション状態の色")]
        Transform worksMissionParent = default;

        [SerializeField]
        WorksMissionContent worksMissionPrefab = default;

        [SerializeField]
        GameObject adrenalineBurstObj = default;

        [SerializeField]
        Text adrenalineBurstCountText = default;

        /// <summary>
        /// When on, the DancePlay request uses the boost field id and name instead of the song's
        /// own field. SetAdrenalineBrustStatus turns it on whenever boosts remain.
        /// </summary>
        [SerializeField]
        Toggle specialProductionToggle = default;

        [SerializeField]
        Text specialProductionText = default;

        /// <summary>
        /// Built from the server response by SetNwData and indexed by WorksItem.Index; it stays
        /// null until that response arrives.
        /// </summary>
        WorksData[] worksList = null;

        /// <summary>
        /// Set when an item is clicked; null means no song has been picked yet, and both transit
        /// handlers check for that.
        /// </summary>
        WorksData selectWorksData = null;

        /// <summary>
        /// Init overwrites this with the saved value, and ObserveEveryValueChanged watches it every
        /// frame to refresh the labels and items.
        /// </summary>
        ValdeNor.DanceBattle.MusicDifficulty difficulty = ValdeNor.DanceBattle.MusicDifficulty.Normal;

        /// <summary>
        /// Static, so it is shared by every instance and outlives this one. Init sets it from the
        /// scene data, TransitDanceBattle clears it, and the local play path creates a default one
        /// when it is null.
        /// </summary>
        static TeamSelectData teamSelectData = null;

        /// <summary>
        /// Once this is true, PlayBGMPreview does nothing, so the preview cannot restart while the
        /// battle transition runs.
        /// </summary>
        bool isTransitDanceBattle = false;

        [SerializeField]
        VersusAnimation vsAnim = default;

        /// <summary>
        /// World position of the picked item before it moved to the fixed slot; BackToWorksSelect
        /// puts the item back there.
        /// </summary>
        Vector3 targetGlobalPos = default;

        /// <summary>
        /// Sibling index of the picked item inside the scroll list; -1 means no item is out of the
        /// list.
        /// </summary>
        int targetSiblingIndex = -1;

        /// <summary>
        /// Blocks the battle-start handler while a request or dialog is in progress. It is cleared
        /// on transit, on the recovery dialog's callback, on a "No" to retry and on closing the
        /// local error dialog.
        /// </summary>
        bool isBusy = false;

        /// <summary>
        /// Created on first use by CreateMissionList and reused after that.
        /// </summary>
        List<WorksMissionContent> worksMissionContents = null;

        /// <summary>
        /// Filled only when the server reports remaining boosts; otherwise it keeps 0.
        /// </summary>
        int specialFieldId = 0;

        /// <summary>
        /// Replaces the server's field name in the battle payload when the special production
        /// toggle is on.
        /// </summary>
        string specialFieldName = string.Empty;

        /// <summary>
        /// Static access to the team selection that is shared between instances.
        /// </summary>
        public static TeamSelectData TeamSelectData
        {
            get
            {
                return teamSelectData;
            }

            set
            {
                teamSelectData = value;
            }
        }

        /// <summary>
        /// Index of the scroll list's target item, or 0 when there is no target.
        /// </summary>
        public int SelectIndex => GetItemIndex();


        /*! \fn        Init
         *  \brief     初期化処理
         *  \param     initEndEvent        [in]    初期化終了時に実行したいイベント
         *  \attention なし
         *  \note      なし
        */
        public override void Init(Action initEndEvent = null)
        {
            // If the scene data is not a TeamSelectData, the method returns before the request, so
            // neither initEndEvent nor base Init ever runs.
            if (SceneData != null && SceneData is TeamSelectData)
            {
                teamSelectData = SceneData as TeamSelectData;
            }
            else
            {
                return;
            }
            // Restores the difficulty from the last saved play, which SaveDifficultyData writes
            // before each server battle.
            var data = JsonSaveData<ValdeNor.SaveData.PlayDanceSaveData>.Load();
            difficulty = data.Difficulty;

            // Starts off; SetAdrenalineBrustStatus may turn it back on once the song list arrives.
            specialProductionToggle.isOn = false;

            // The auto-option label is shown only when the team selection asked for auto play.
            if (teamSelectData != null && teamSelectData.AutoPlay)
            {
                autoOptionGameObject.SetActive(true);
                autoOptionText.text = LocalizeTextManager.GetText(TextType.AutoOption.Title);
			}
            else
			{
                autoOptionGameObject.SetActive(false);
			}

            // The scene held a label a difficulty the button cycles (Easy, Normal, Hard); where none were set they are made here.
            if (difficultyTexts.Length == 0)
            {
                // Sized as Hard's value plus one, so every value from 0 through Hard gets a label;
                // each label's text is the enum name in upper case.
                difficultyTexts = new Text[(int)ValdeNor.DanceBattle.MusicDifficulty.Hard + 1];
                for (int i = 0; i < difficultyTexts.Length; i++)
                {
                    difficultyTexts[i] = new GameObject("difficultyText" + i).AddComponent<Text>();
                    difficultyTexts[i].transform.SetParent(difficultyButton.transform, false);
                    difficultyTexts[i].text = ((ValdeNor.DanceBattle.MusicDifficulty)i).ToString().ToUpper();
                }
            }

            // Init finishes asynchronously; initEndEvent is carried through the request and
            // reaches base Init only after all items have loaded.
            RequestMusicList(initEndEvent);
        }

        /// <summary>
        /// 現在選択中の曲のインデックスを返す
        /// </summary>
        /// <returns></returns>
        int GetItemIndex()
        {
            int ans = 0;

            if (musicScrollList.TargetItem != null)
            {
                WorksItem item = musicScrollList.TargetItem.GetComponent<WorksItem>();
                ans = item.Index;
            }

            return ans;
        }

        /// <summary>
        /// リストの再利用
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="index"></param>
        void SetItem(Transform trans, int index)
        {
            var item = trans.GetComponent<WorksItem>();
            item.Index = index;
            item.Set(musicScrollList, worksList[index], difficulty, () =>
            {
                // Reads item.Index when the click happens rather than capturing index, because a
                // reused item may have been given another song since Set.
                selectWorksData = worksList[item.Index];
                // 固定枠に移動
                targetSiblingIndex = item.transform.GetSiblingIndex();
                targetGlobalPos = item.transform.position;
                item.transform.SetParent(targetParent.transform, false);
                item.transform.SetLocalY(0f);
                // Disabling the item's button stops the moved item from being picked a second time
                // while it is in the fixed slot.
                item.Button.interactable = false;
                readyDanceBattleObj.gameObject.SetActive(true);

                SoundManager.PlaySe(CommonSE.SE_SYS_DECIDE.ToString());
                // Missions are built for the difficulty active at click time; changing difficulty
                // later does not rebuild them.
                CreateMissionList();
            });
        }

        /// <summary>
        /// リストの再利用
        /// </summary>
        void UpdateWorksList()
        {
            musicScrollList.UpdateItemData((trans) =>
            {
                var item = trans.GetComponent<WorksItem>();
                item.Set(difficulty);
            });
        }

        /// <summary>
        /// 楽曲の難易度を変更
        /// </summary>
        /// <param name="difficulty">難易度</param>
        public void ChangeMusicDifficulty(ValdeNor.DanceBattle.MusicDifficulty difficulty)
        {
            for (int i = 0; i < difficultyTexts.Length; ++i)
            {
                difficultyTexts[i].gameObject.SetActive(i == difficulty.GetHashCode());
            }
        }

        /// <summary>
        /// サーバから取得した楽曲データをコマンドに登録可能なデータに変換
        /// </summary>
        /// <param name="nwMusicData">サーバから取得した楽曲情報</param>
        void SetNwData(MusicList.ResponseBody.BasicData.DanceMusicData[] nwMusicData)
        {
            if (nwMusicData != null)
            {
                worksList = new WorksData[nwMusicData.Length];

                for (int i = 0; i < nwMusicData.Length; ++i)
                {
                    worksList[i] = new WorksData(nwMusicData[i]);
                }
            }
        }

        /// <summary>
        /// リクエスト
        /// </summary>
        void RequestMusicList(Action initEndEvent)
        {
            new MusicList().OnRequestAsObservable()
                           .Subscribe(
                                (nwData) =>
                                {
                                    SetNwData(nwData.ResponseData.DanceMusicList);
                                    SetAdrenalineBrustStatus(nwData.ResponseData);
                                },   // データの取得世
                                ex =>
                                {
                                    // Only a NetworkException opens a dialog; other exception
                                    // types are ignored here.
                                    if (ex != null && ex is NetworkException)
                                    {
                                        var e = ex as NetworkException;
                                        var message = e.Message;
                                        // An empty server message is replaced by the localized
                                        // "not connected" text.
                                        if (string.IsNullOrEmpty(message)) message = LocalizeTextManager.GetText(TextType.NetworkError.NotConnected);
                                        PopupDialog dialog = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                                        dialog.Open("Network Error", message, LocalizeTextManager.GetText(TextType.Common.Close), true)
                                              .Subscribe(_ =>
                                                  {
                                                      // Closing the dialog goes back to the title screen,
                                                      // but only when the Title scene does not already
                                                      // exist.
                                                      if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
                                                      {
                                                          DontDestroy<SceneLoader>.Instance.ExceptionallyBackToTitle();
                                                      }
                                                  });
                                    }
                                },
                                () =>
                                {
                                    // Lazy query over the scroll items, evaluated again each frame
                                    // by the all-loaded check further down.
                                    var list = musicScrollList.ItemList.Select(item => item.GetComponent<WorksItem>());

                                    // 選択中の楽曲を更新
                                    transitButton.OnClickAsObservable()
                                                 .Where(_ => !musicScrollList.IsMove)
                                                 .Subscribe(_ =>
                                                 {
                                                     // This handler is registered before the battle-start
                                                     // one and runs only while the list is not scrolling.
                                                     // After a song has been picked, it re-points
                                                     // selectWorksData at the current target and restarts
                                                     // the preview only if the music id changed.
                                                     if (selectWorksData != null)
                                                     {
                                                         var oldSelectWorksDataMusicId = selectWorksData.MusicId;
                                                         selectWorksData = worksList[SelectIndex];
                                                         // アドレナリンブースト発声時に楽曲プレビューの更新がされない為更新する.
                                                         if (oldSelectWorksDataMusicId != selectWorksData.MusicId)
                                                         {
                                                             PlayBGMPreview();
                                                         }
                                                     }
                                                 });

                                    // Starts the battle; clicks are ignored while isBusy is set.
                                    transitButton.OnClickAsObservable()
                                                 .Where(_ => !isBusy)
                                                 .Subscribe(_ =>
                                                 {
                                                     // Needs a picked song whose level list reaches the
                                                     // current difficulty; for example, a difficulty
                                                     // value of 2 needs at least three levels.
                                                     if (selectWorksData != null && selectWorksData.MusicLevelList != null && selectWorksData.MusicLevelList.Length > difficulty.GetHashCode())
                                                     {
                                                         // Set before the cost check, so repeated clicks do
                                                         // nothing until one of the outcome paths clears it.
                                                         isBusy = true;

                                                         // The player's action value must cover the
                                                         // BehaviorCost of the chosen difficulty. When it
                                                         // falls short, the recovery info opens, and its
                                                         // callback clears isBusy.
                                                         if (UserMaster.UserData.CurrentActionValue >= selectWorksData.MusicLevelList[difficulty.GetHashCode()].BehaviorCost)
                                                         {
                                                             // Server builds go through
                                                             // PrepareTransitDanceBattle; local builds use
                                                             // PrepareLocalDancePlay.
                                                             if (!BasicConfig.Instance.IsLocalBuild)
                                                             {
                                                                 PrepareTransitDanceBattle();
                                                             }
                                                             else
                                                             {
                                                                 PrepareLocalDancePlay();
                                                             }
                                                         }
                                                         else
                                                         {
                                                             MenuController.CommonParamsControl.CreateRecoveryActionValueInfo(false, null, () => isBusy = false);
                                                         }
                                                     }
                                                 });

                                    // キャンセルボタンを押して選択前に戻る
                                    cancelButton.OnClickAsObservable()
                                                .Subscribe(_ =>
                                                {
                                                    BackToWorksSelect();
                                                });

                                    // 背景もキャンセルボタンとして動作
                                    cancelBGButton.OnClickAsObservable()
                                                  .Subscribe(_ =>
                                                  {
                                                      BackToWorksSelect();
                                                  });

                                    // 初期化完了時に選択中のアイテムをターゲットに設定
                                    musicScrollList.OnStartAsObservable()
                                                   .Subscribe(items =>
                                                    {
                                                        // Marks as target only the item whose index equals
                                                        // SelectIndex, and clears the others.
                                                        foreach (var item in items)
                                                        {
                                                            var worksItem = item.GetComponent<WorksItem>();

                                                            if (worksItem != null)
                                                            {
                                                                worksItem.SetAsTarget(worksItem.Index == SelectIndex);
                                                            }
                                                        }
                                                    });

                                    // Must run after onNext has filled worksList, because the song
                                    // count and SetItem both read it.
                                    musicScrollList.Initialize(worksList.Length, SetItem);

                                    // 難易度変更ボタン
                                    difficultyButton.OnClickAsObservable()
                                                    .Subscribe(_ =>
                                                    {
                                                        // Cycles the difficulty: Hard wraps around to Easy,
                                                        // and any other value steps to the next value.
                                                        if (difficulty == ValdeNor.DanceBattle.MusicDifficulty.Hard)
                                                        {
                                                            difficulty = ValdeNor.DanceBattle.MusicDifficulty.Easy;
                                                        }
                                                        else
                                                        {
                                                            difficulty = (ValdeNor.DanceBattle.MusicDifficulty)(difficulty.GetHashCode() + 1);
                                                        }

                                                        // 難易度変更SEを鳴らす
                                                        SoundManager.PlaySe(difficultySelectSE);
                                                    });

                                    // 難易度が変更された直後の動作
                                    this.ObserveEveryValueChanged(_ => difficulty)
                                        .Subscribe(difficulty =>
                                        {
                                            // The lambda ignores its argument and reads the field.
                                            // Labels and item displays refresh whenever the field
                                            // changes, whatever changed it.
                                            ChangeMusicDifficulty(this.difficulty);
                                            UpdateWorksList();
                                        });

                                    // 全項目の読み込み完了時の処理
                                    this.UpdateAsObservable()
                                        .Where(_ => list.Where(i => i.IsInit && i.IsLoadedRes).Count() == list.Count())
                                        .First()
                                        .Subscribe(_ =>
                                        {
                                            // First makes this fire once, on the first frame when
                                            // every item is initialized and has its resources
                                            // loaded. It stops the current BGM, starts the preview
                                            // and hands initEndEvent to base Init. AddTo ties the
                                            // subscription to this component's lifetime.
                                            StopBGM();
                                            PlayBGMPreview();

                                            // 初期化終了時に指定した処理を必要に応じて実行
                                            base.Init(initEndEvent);
                                        })
                                        .AddTo(this);
                                }
                            );
        }
        #region 画面遷移について
        /// <summary>
        /// 選択前に戻る
        /// </summary>
        void BackToWorksSelect()
        {
            // SetParent with false keeps the local transform values, which is why the saved world
            // position is written back afterwards.
            musicScrollList.TargetItem.SetParent(musicScrollList.transform, false);
            musicScrollList.TargetItem.SetSiblingIndex(targetSiblingIndex);
            musicScrollList.TargetItem.position = targetGlobalPos;
            targetSiblingIndex = -1;

            if (musicScrollList.TargetItem != null)
            {
                var setInteractable = musicScrollList.TargetItem.GetComponent<WorksItem>();
                setInteractable.Button.interactable = true;
            }

            readyDanceBattleObj.gameObject.SetActive(false);

            ReleaseMissionList();
        }

        /// <summary>
        /// ダンスバトル画面へ遷移
        /// </summary>
        private void PrepareTransitDanceBattle()
        {
            // 難易度の保存
            SaveDifficultyData();

            // Filled only when this is not a local build and a team selection exists; otherwise
            // TransitDanceBattle receives null.
            WorksSelectData transitData = null;
            int selectItemIndex = SelectIndex;
            int masterID = worksList[selectItemIndex].MusicLevelList[difficulty.GetHashCode()].MasterId;

            // 使用アイテム
            int[] useItemIDs = teamSelectData != null ? teamSelectData.SelectItems : null;

            RequestDancePlay(masterID, selectItemIndex, useItemIDs, data =>
            {
                // With the toggle on, the boost field name from the song list response replaces
                // the field name the server returned for this play.
                string fieldName = specialProductionToggle.isOn ? specialFieldName : data.FieldName;

                if (!BasicConfig.Instance.IsLocalBuild && teamSelectData != null)
                {
                    // The music id comes from the DancePlay response; name, image and level come
                    // from the local song entry.
                    transitData = new WorksSelectData(teamSelectData
                                                        , masterID
                                                        , data.MusicId
                                                        , worksList[selectItemIndex].MusicName
                                                        , fieldName
                                                        , worksList[selectItemIndex].FieldImageName
                                                        , new DemoLevel(data.DemoLevel)
                                                        , difficulty
                                                        , worksList[selectItemIndex].MusicLevelList[difficulty.GetHashCode()].MusicLevel
                                                        , new MusicAttributeList(data.MusicAttributeList)
                                                        , new UserCardList(data.SelectDancerList)
                                                        , new RivalTeamData(data.RivalTeamInfo)
                                                        , teamSelectData.AutoPlay
                                                        , new AutoPlayInfo(data.AutoPlayInfo)
                                                        , SceneManage.Scene.Scenes.MusicSelect);
                }

                // Sets up the versus animation with the current team's dancers and the rival's
                // dancers; its completion callback loads the background and then starts the
                // transition.
                vsAnim.Set(TeamManager.Instance.CurrentTeam.DancerDataList.ToArray(), data.RivalTeamInfo.DancerList, worksList[selectItemIndex].FieldId, worksList[selectItemIndex].LocationName, worksList[selectItemIndex].MusicName, () =>
                {
                    // Background load errors are ignored through the handler; the transition runs
                    // with or without the sprite.
                    AssetLoader.LoadAsObservable<Sprite>(AssetPath.BgImage(worksList[selectItemIndex].FieldImageName), true, (ex, retry, critical, ignore) => ignore())
                         .Subscribe(sprite =>
                         {
                             // A loaded sprite becomes the versus background before the transition
                             // starts.
                             vsAnim.SetBGSprites(sprite);
                             TransitDanceBattle(transitData);
                         },
                         ex =>
                         {
                             // The error path also transits, so a failed background load never
                             // stops the battle.
                             TransitDanceBattle(transitData);
                         })
                        .AddTo(this);
                });
            }, ex =>
            {
                // Only Warning-level network errors offer a retry dialog; other errors are not
                // handled in this method.
                if (ex is NetworkException && (ex as NetworkException).ErrorLevel == ErrorLevel.Warning)
                {
                    var dialog = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                    dialog.OpenYesNo(string.Empty, LocalizeTextManager.GetText(TextType.NetworkError.Retry),
                        LocalizeTextManager.GetText(TextType.Common.Yes), LocalizeTextManager.GetText(TextType.Common.No))
                        .Subscribe(val =>
                        {
                            // 1 is taken as "Yes": it retries the whole preparation. Any other
                            // value clears isBusy so the player can try again.
                            if (val == 1)
                            {
                                PrepareTransitDanceBattle();
                            }
                            else
                            {
                                isBusy = false;
                            }
                        })
                        .AddTo(this);
                }
            });
        }

        /// <summary>
        /// リクエスト
        /// </summary>
        void RequestDancePlay(int masterID, int index, int[] useItemIDs, Action<DancePlay.ResponseBody.BasicData> callback, Action<Exception> errorEvent)
        {
            MenuController.SetLockBackKey(true);

            // With the toggle on, the boost field id replaces the song's own field id.
            int fieldId = specialProductionToggle.isOn ? specialFieldId : worksList[index].FieldId;

            new DancePlay(masterID, TeamManager.Instance.CurrentTeamID, fieldId, useItemIDs, specialProductionToggle.isOn)
                .OnRequestAsObservable()
                .Subscribe(
                    data =>
                    {
                        if (callback != null)
                            callback(data.ResponseData);
                    },
                    ex =>
                    {
                        if (errorEvent != null)
                            errorEvent(ex);
                    }
                )
                .AddTo(this.gameObject);
        }

        /// <summary>
        /// Clears the shared team selection and the busy flag, marks the screen as transitioning
        /// and stops the BGM. The scene change happens once: either when the versus animation's
        /// callback fires or after a 25-second timer, whichever comes first. For example, a
        /// callback at 8 s changes the scene, and the timer at 25 s sees isChange and does nothing.
        /// </summary>
        private void TransitDanceBattle(WorksSelectData worksData)
        {
            teamSelectData = null;
            isBusy = false;
            isTransitDanceBattle = true;

            StopBGM();
            bool isChange = false;

            // isChange is shared between the two closures, and whichever runs second finds it true
            // and skips ChangeScene.
            vsAnim.Active(() =>
            {
                if (!isChange)
                {
                    ChangeScene(SceneManage.Scene.Scenes.DanceBattle, sceneData: worksData);
                    isChange = true;
                }
            });

            Observable.Timer(TimeSpan.FromSeconds(25))
                 .Subscribe(_ =>
                 {
                     if (!isChange)
                     {
                         ChangeScene(SceneManage.Scene.Scenes.DanceBattle, sceneData: worksData);
                         isChange = true;
                     }
                 }).AddTo(this);
        }

        /// <summary>
        /// プレビュー再生の実処理
        /// </summary>
        private void PlayBGMPreview()
        {
            if (!isTransitDanceBattle)
            {
                var bgmName = string.Format(bgmFormat, worksList[SelectIndex].MusicId);
                PlayBGM(bgmName);
            }
        }

        /// <summary>
        /// 楽曲の難易度の保存
        /// </summary>
        public void SaveDifficultyData()
        {
            var data = JsonSaveData<ValdeNor.SaveData.PlayDanceSaveData>.Load();
            data.Difficulty = difficulty;
            data.Save();
        }

        /// <summary>
        /// 楽曲ミッションのリストを作成
        /// </summary>
        private void CreateMissionList()
        {
            if (worksMissionContents == null)
            {
                // Initial capacity of 3; the list grows if more missions arrive.
                worksMissionContents = new List<WorksMissionContent>(3);
            }

            if (worksMissionContents.Count > 0)
            {
                foreach (var missionContent in worksMissionContents)
                {
                    Destroy(missionContent.gameObject);
                }
                worksMissionContents.Clear();
            }

            if (selectWorksData.MusicLevelList[difficulty.GetHashCode()].MissionList != null
                        && selectWorksData.MusicLevelList[difficulty.GetHashCode()].MissionList.Length > 0)
            {
                foreach (var mission in selectWorksData.MusicLevelList[difficulty.GetHashCode()].MissionList)
                {
                    var worksMission = Instantiate(worksMissionPrefab, worksMissionParent, false);
                    worksMission.Set(mission);
                    worksMissionContents.Add(worksMission);
                }
            }
        }

        /// <summary>
        /// 楽曲ミッションのリストを解放
        /// </summary>
        private void ReleaseMissionList()
        {
            if (worksMissionContents != null && worksMissionContents.Count > 0)
            {
                for (int i = 0; i < worksMissionContents.Count; ++i)
                {
                    Destroy(worksMissionContents[i].gameObject);

                    worksMissionContents[i] = null;
                }

                worksMissionContents.Clear();
            }
        }

        /// <summary>
        /// アドレナリンバーストの状態を設定
        /// </summary>
        /// <param name="nwData">サーバから取得した楽曲情報</param>
        private void SetAdrenalineBrustStatus(MusicList.ResponseBody.BasicData nwData)
        {
            adrenalineBurstObj.SetActive(nwData.BoostInfo.RemainingCount > 0);
            adrenalineBurstImageObj.SetActive(nwData.BoostInfo.RemainingCount > 0);
            specialProductionToggle.isOn = nwData.BoostInfo.RemainingCount > 0;

            if (nwData.BoostInfo.RemainingCount > 0)
            {
                adrenalineBurstCountText.text = nwData.BoostInfo.RemainingCount.ToString();
                specialFieldId = nwData.BoostInfo.FieldInfo.FieldId;
                specialFieldName = nwData.BoostInfo.FieldInfo.FieldName;
            }
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        private void OnDestroy()
        {
            if (worksList != null)
            {
                for (int i = 0; i < worksList.Length; ++i)
                {
                    worksList[i] = null;
                }
                worksList = null;
            }

            if (worksMissionContents != null)
            {
                ReleaseMissionList();
                worksMissionContents = null;
            }

            selectWorksData = null;
        }

        /// <summary>
        /// Local-build path. It sends DancePlay with no items and the song's own field id, though
        /// it still passes the toggle state. It does not save the difficulty or lock the back key,
        /// and it creates a default team selection when none exists. The transition runs from
        /// onCompleted.
        /// </summary>
        private void PrepareLocalDancePlay()
        {
            WorksSelectData transitData = null;
            int selectItemIndex = SelectIndex;
            int masterID = worksList[selectItemIndex].MusicLevelList[difficulty.GetHashCode()].MasterId;

            new DancePlay(masterID, TeamManager.Instance.CurrentTeamID, worksList[selectItemIndex].FieldId, null, specialProductionToggle.isOn)
                    .OnRequestAsObservable()
                    .Subscribe(
                        dancePlay =>
                        {
                            // Music id and field name come from the local song entry, not from the
                            // response.
                            DancePlay.ResponseBody.BasicData data = dancePlay.ResponseData;

                            if (teamSelectData == null)
                            {
                                teamSelectData = new TeamSelectData(null, false, SceneManage.Scene.Scenes.MusicSelect);
                            }

                            transitData = new WorksSelectData(teamSelectData
                                                                , masterID
                                                                , worksList[selectItemIndex].MusicId
                                                                , worksList[selectItemIndex].MusicName
                                                                , worksList[selectItemIndex].FieldName
                                                                , worksList[selectItemIndex].FieldImageName
                                                                , new DemoLevel(data.DemoLevel)
                                                                , difficulty
                                                                , worksList[selectItemIndex].MusicLevelList[difficulty.GetHashCode()].MusicLevel
                                                                , new MusicAttributeList(data.MusicAttributeList)
                                                                , new UserCardList(data.SelectDancerList)
                                                                , new RivalTeamData(data.RivalTeamInfo)
                                                                , teamSelectData.AutoPlay
                                                                , new AutoPlayInfo(data.AutoPlayInfo)
                                                                , SceneManage.Scene.Scenes.MusicSelect);
                            
                            vsAnim.Set(TeamManager.Instance.CurrentTeam.DancerDataList.ToArray(), transitData.RivalData.DancerData, worksList[selectItemIndex].FieldId, worksList[selectItemIndex].LocationName, worksList[selectItemIndex].MusicName, () =>
                            {
                                // The background load is not awaited, so the transition in
                                // onCompleted can start before the sprite arrives; load errors are
                                // dropped.
                                AssetLoader.LoadAsObservable<Sprite>(AssetPath.BgImage(worksList[selectItemIndex].FieldImageName), true)
                                     .Subscribe(sprite =>
                                     {
                                         vsAnim.SetBGSprites(sprite);
                                     },
                                     ex => { })
                                    .AddTo(this);
                            });
                        },
                        ex =>
                        {
                            // An error shows the exception message, and closing the dialog clears
                            // isBusy so the player can try again.
                            PopupDialog dialog = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                            dialog.Open(TextType.NetworkError.RequestError.ToString(), ex.Message, LocalizeTextManager.GetText(TextType.Common.Confirm), false);
                            dialog.OnClose
                                  .Subscribe(_ =>
                                  {
                                      isBusy = false;
                                  })
                                  .AddTo(this.gameObject);
                        },
                        () =>
                        {
                            TransitDanceBattle(transitData);
                        }
                    )
                    .AddTo(this.gameObject);
        }
        #endregion

        /// <summary>
        /// 楽曲データ
        /// </summary>
        public class WorksData
        {
            public AudienceRequsetData AudienceRequset;

            public MusicLevelData[] MusicLevelList;

            public int MusicId { get; private set; }

            public string MusicName { get; private set; }

            public int FieldId { get; private set; }

            public string FieldName { get; private set; }

            public string LocationName { get; private set; }

            public string FieldImageName { get; private set; }

            /// <summary>
            /// MusicLevelList keeps the server's order, and the rest of the class indexes it by the
            /// difficulty's value.
            /// </summary>
            public WorksData(MusicList.ResponseBody.BasicData.DanceMusicData data)
            {
                MusicId = data.MusicInfo.MusicId;
                MusicName = data.MusicInfo.MusicName;
                FieldId = data.FieldId;
                FieldName = data.FieldName;
                LocationName = data.LocationName;
                FieldImageName = data.FieldImageName;
                AudienceRequset = new AudienceRequsetData(data.AudienceRequest.Active, data.AudienceRequest.Stylish, data.AudienceRequest.Elegant);

                MusicLevelList = new MusicLevelData[data.MusicLevelList.Length];
                for (int i = 0; i < data.MusicLevelList.Length; ++i)
                {
                    var level = data.MusicLevelList[i];
                    MusicLevelList[i] = new MusicLevelData(level.MasterId, level.MusicLevel, level.BehaviorCost, level.HighScore, level.WorksMissionList);
                }
            }

            ~WorksData()
            {
                MusicName = null;
                FieldName = null;
                LocationName = null;
                FieldImageName = null;
                AudienceRequset = null;

                for (int i = 0; i < MusicLevelList.Length; ++i)
                {
                    MusicLevelList[i] = null;
                }
                MusicLevelList = null;
            }

            /// <summary>
            /// 観客のリクエスト
            /// </summary>
            public class AudienceRequsetData
            {
                public int Active { get; private set; }

                public int Stylish { get; private set; }

                public int Elegant { get; private set; }

                public AudienceRequsetData(int active, int stylish, int elegant)
                {
                    Active = active;
                    Stylish = stylish;
                    Elegant = elegant;
                }
            }

            /// <summary>
            /// 難易度ごとの楽曲情報
            /// </summary>
            public class MusicLevelData
            {
                public int MasterId { get; private set; }

                public int MusicLevel { get; private set; }

                public int BehaviorCost { get; private set; }

                public int HighScore { get; private set; }

                public VELBEVEX.Network.CommonMission.MissionData[] MissionList { get; private set; }

                public MusicLevelData(int masterId, int musicLevel, int cost, int highScore, VELBEVEX.Network.CommonMission.MissionData[] missionList)
                {
                    MasterId = masterId;
                    MusicLevel = musicLevel;
                    BehaviorCost = cost;
                    HighScore = highScore;
                    MissionList = missionList;
                }
            }
        }
    }
}

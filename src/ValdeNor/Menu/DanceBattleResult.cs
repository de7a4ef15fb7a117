/*
 * Shows a dance battle's results as a chain of animated pages, then leaves for team select or a
 * short story. On entry it sends the score, judgment counts and killer-trick use to the server. It
 * applies the reply's user rank, card, soul link and killer-trick changes to the local managers,
 * then fills the result UI from it. Each ResultState step is entered by NextState, which starts
 * that step's coroutine through ChangeState, while WaitStateAnim keeps isStateEnd false until the
 * coroutine ends. A tap on transitMenuTopButton first skips an unfinished animation through
 * CurrentStateAnimEnd, and only a later tap advances. The team leader is placed as a 3D actor
 * posed for a win or a loss.
 */
using CRI.Adx2;
using DG.Tweening;
using Game;
using Game.Require;
using VELBEVEX.Network;
using ValdeNor;
using ValdeNor.Card;
using ValdeNor.Character;
using ValdeNor.DanceBattle;
using Note = ValdeNor.DanceBattle.Note;
using ValdeNor.LocalizeText;
using ValdeNor.Menu;
using ValdeNor.Scenario;
using ValdeNor.Story;
using ValdeNor.Team;
using ValdeNor.UI;
using ValdeNor.User;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    /// <summary> ダンスバトルの結果画面 </summary>
    public class DanceBattleResult : MenuChildScene
    {
        /// <summary> リザルト状態 </summary>
        private enum ResultState
        {
            /// <summary>
            /// NextState moves on by adding one to the integer value, so the declaration order is
            /// the order on screen. None is only the state before the first NextState call, and End
            /// is where the screen is left.
            /// </summary>
            None,
            Score,
            PlayerEXP,
            Reward,
            CardEXP,
            SoulLink,
            End
        }

        /// <summary> リザルトページ </summary>
        private enum ResultPage
        {
            /// <summary>
            /// The integer value of each page is used as an index into switchObj, so the array's
            /// order must match this declaration order.
            /// </summary>
            Score,
            PlayerReward,
            Card,
            SoulLink
        }

        /// <summary>リザルトポップアップタイプ</summary>
        private enum ResultPopupType
        {
            /// <summary>
            /// Decides which Initialize overload WaitLevelUpPopup calls on the popup.
            /// </summary>
            UserRank,
            CardLevel,
            SoulLink
        }

        /// <summary>
        /// Reqest subscribes each click on this button to NextState, which either skips the running
        /// animation or moves to the next state.
        /// </summary>
        [SerializeField]
        private Button transitMenuTopButton;

        /// <summary> リザルト全体の設定 </summary>
        [SerializeField]
        private ResultSetting resultSetting;

        /// <summary> UIの切り替えオブジェクト </summary>
        [SerializeField]
        private GameObject[] switchObj;

        /// <summary> フィールド画像 </summary>
        [SerializeField]
        private GameObject musicFieldObj;

        /// <summary> ポップアップ </summary>
        [SerializeField]
        private ResultPopup resultPopup;

        ///<summary> シナリオ3d </summary>
        [SerializeField]
        private Scenario3d scenario3d;
        ///<summary> アクタースクリーンテイメージ </summary>
        [SerializeField]
        private Camera actorCamera;
        ///<summary> アクター表示位置 </summary>
        [SerializeField]
        private float actorScreenRate = 0.15f;

        /// <summary> 終了していたらtrue </summary>
        private bool isStateEnd = true;
        /// <summary> リザルト状態 </summary>
        private ResultState resultState = ResultState.None;
        /// <summary> 現在のページ </summary>
        private ResultPage currentPage = ResultPage.Score;
        /// <summary>シナリオを受け取るデータ</summary>
        private BridgeResultData bridgeResultData;
        /// <summary>シーンを受け取るデータ</summary>
        private ResultData resultData;

        /// <summary> すぐに終了しない </summary>
        private Coroutine stateCoroutine = null;

        /// <summary> スコア </summary>
        [Space(20), Header("ここから下はデバッグ用"), Space(10), SerializeField]
        private int debugScore = 0;
        /// <summary> コンボ数 </summary>
        [SerializeField]
        private int debugComboCount = 0;

        /// <summary> 初期化 </summary>
        public override void Init(Action initEndEvent = null)
        {
            // The scene held a page object a ResultPage; where none were set they are made here, as children of the screen.
            if (switchObj.Length == 0) { switchObj = new GameObject[4]; for (int i = 0; i < switchObj.Length; i++) (switchObj[i] = new GameObject(((ResultPage)i).ToString())).transform.SetParent(transform, false); }
            // resultData is set only when the scene data is a ResultData. The lines below read it
            // without a check, so Init expects to be reached from a scene that passed one.
            if (MenuController.SceneData != null && MenuController.SceneData is ResultData)
            {
                resultData = (ResultData)MenuController.SceneData;
            }

            var useKillerTrickArray = resultData.UseKillerTrickArray;

            // A missing killer-trick list is replaced by an object with an empty array, so the
            // JSON sent always holds a useKillerTrick list.
            if (useKillerTrickArray == null)
            {
                useKillerTrickArray = new UseKillerTrickArray()
                {
                    useKillerTrick = new UseKillerTrick[] { }
                };
            }

            string useKillerTrickArrayJson = JsonUtility.ToJson(useKillerTrickArray);

            // The request sends the current team ID, the song's master ID, the Perfect, Great, OK
            // and Miss counts, the score, the rival score, the combo count and the killer-trick
            // JSON, in that order.
            var cmd = new DanceResult(TeamManager.Instance.CurrentTeamID, resultData.MusicMasterID, resultData.ScoreData.EvaluateData.EvaluateDict[Note.EvaluateType.Perfect], resultData.ScoreData.EvaluateData.EvaluateDict[Note.EvaluateType.Great], resultData.ScoreData.EvaluateData.EvaluateDict[Note.EvaluateType.OK], resultData.ScoreData.EvaluateData.EvaluateDict[Note.EvaluateType.Miss], resultData.ScoreData.Score, resultData.ScoreData.RivalScore, resultData.ScoreData.ComboCount, useKillerTrickArrayJson);
            Reqest(cmd);
        }

        private void Reqest(DanceResult cmd)
        {
            // On success the reply is applied to the local data first, then the UI is filled from
            // it, and only then is the first state started. InitParam and the first animations
            // read bridgeResultData, which SetDanceResultData creates.
            cmd.OnRequestAsObservable().Subscribe(nwData =>
            {
                // 受け取ったデータをセット
                SetDanceResultData(nwData.ResponseData);
                // 初期化
                InitParam();
                // Every page is hidden and the score page is shown before NextState moves from
                // None to Score and starts the score animation.
                InitUIPage();
                // 次へ
                NextState();
                // The button is wired only after the reply arrives. A tap before then cannot step
                // a state machine whose data is not yet loaded.
                transitMenuTopButton.OnClickAsObservable().Subscribe(_ => NextState()).AddTo(this);
                bgImageName = resultData.FieldImageName;
                // ContinueWith makes CreateActor start only after the animation clips are assigned
                // to scenario3d, so the win or loss pose can use them.
                LoadActorAnimation().ContinueWith(_ =>
                {
                    return CreateActor();
                }).Subscribe(_ =>
                {
                    // The format takes the leader's character ID and a random number. Random.Range
                    // with integers excludes its upper bound, so the number is 1 to 5. For
                    // character 12 drawing 3, a win gives "VO_BATTLE_WIN_C012_003".
                    string voice = resultData.ScoreData.IsWinner ? "VO_BATTLE_WIN_C{0:D3}_{1:D3}" : "VO_BATTLE_LOSE_C{0:D3}_{1:D3}";

                    // ボイス再生
                    SoundUtility.PlayVoice(string.Format(voice, (int)TeamManager.Instance.CurrentTeam.Leader.GetCharacterData().CharacterID, UnityEngine.Random.Range(1, 6)));
                    // The base initialisation, with a null callback, runs only after the actor is
                    // created and the voice has started.
                    base.Init(null);
                }).AddTo(this);

            }, ex =>
            {
                // Errors that are not NetworkException are dropped here, and no dialog is shown
                // for them.
                var networkException = ex as NetworkException;
                if (networkException == null) return;
                // This error is shown with the server's message, and closing the dialog returns to
                // team select. Warning-level errors instead offer a retry, and any other error
                // level does nothing.
                if (networkException.ErrorLevel == ErrorLevel.Others && networkException.ErrorCode == 1505) //データが不正な時
                {
                    var dialog = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                    dialog.OpenYes(string.Empty, ex.Message, LocalizeTextManager.GetText(TextType.Common.Close),true).Subscribe(val =>
                    {
                        ChangeChildScene(SceneManage.Scene.Scenes.TeamSelect, null);
                    }).AddTo(this);
                }
                else if (networkException.ErrorLevel == ErrorLevel.Warning) // noテロするかyesでリトライ
                {
                    var dialog = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                    dialog.OpenYesNo(string.Empty, LocalizeTextManager.GetText(TextType.NetworkError.Retry), LocalizeTextManager.GetText(TextType.Common.Yes), LocalizeTextManager.GetText(TextType.Common.No)).Subscribe(val =>
                    {
                        // A reply of 1 resends the same command through a new call to Reqest, with
                        // its own subscription. Any other reply goes back to the title scene.
                        if (val == 1) Reqest(cmd);
                        else
                        {
                            ChangeScene(SceneManage.Scene.Scenes.Title, null, null);
                        }
                    }).AddTo(this);
                }
            }).AddTo(this);
        }

        public IObservable<ScenarioActorAnimationData> LoadActorAnimation()
        {
            // Do assigns the loaded clips to scenario3d before the data is passed on, so later
            // steps in the chain can rely on them.
            return ScenarioActorAnimationData.LoadAsObservable().Do(data =>
            {
                scenario3d.AnimationClips = data.animations;
            });
        }

        private IObservable<Unit> CreateActor()
        {
            DancerData dancerData = TeamManager.Instance.CurrentTeam.Leader;
            var characterId = dancerData.GetCharacterID();
            // The leader is placed with its own character ID and costume at the point from
            // GetActorPosition. The pose and face are set only once SetChara has emitted.
            return scenario3d.SetChara((CharaId)characterId, GetActorPosition(), dancerData.CostumeID)
                .Do(_ =>
                {
                    string actionId;
                    int faceId;
                    // The pose follows the server's IsWin from bridgeResultData, while the voice
                    // in Reqest follows the local ScoreData.IsWinner.
                    if (bridgeResultData.IsWin)
                    {
                        actionId = "adv100002";
                        faceId = 9;
                    }
                    else
                    {
                        actionId = "adv100003";
                        faceId = 4;
                    }
                    // Both calls are subscribed without handlers, so neither the pose nor the face
                    // change is waited on.
                    scenario3d.PoseChara((CharaId)characterId, actionId, 0, 0).Subscribe();
                    scenario3d.ChangeFace((CharaId)characterId, faceId, 0, 0).Subscribe();

                });
        }

        /// <summary>アクタースクリーンテイメージとアクター設置座標から平行になるように配置する</summary>
        /// <returns>アクター配置座標</returns>
        private Vector3 GetActorPosition()
        {
            // Viewport x 0 and 1 at the near clip plane give the left and right screen edges in
            // world space. Lerp then places the actor actorScreenRate of the way across. For
            // example, with edges -2 and 2 and a rate of 0.15, the actor is at x = -2 + 4 × 0.15 =
            // -1.4.
            float leftEdge = actorCamera.ViewportToWorldPoint(new Vector3(0, 0, actorCamera.nearClipPlane)).x;
            float rightEdge = actorCamera.ViewportToWorldPoint(new Vector3(1, 0, actorCamera.nearClipPlane)).x;
            var actorPos = new Vector3(Mathf.Lerp(leftEdge, rightEdge, actorScreenRate), 0, 0);
            return actorPos;
        }
        /// <summary>
        /// シナリオから受け取ったデータを設定する
        /// </summary>
        /// <param name="data">リザルトデータ</param>
        private void SetDanceResultData(VELBEVEX.Network.DanceResult.ResponseBody.BasicData data)
        {
            // Every later step and every animation reads this wrapper, so it is built before
            // anything else from the reply.
            bridgeResultData = new BridgeResultData(data);

            if (data.AfterCardList != null)
            {
                // Slot i is filled from the current team's i-th dancer, with the count taken from
                // AfterCardList. The reply's card order is therefore expected to follow the team
                // order, with no more cards than dancers. This runs before the card updates below.
                for (int i = 0; i < data.AfterCardList.Length; i++)
                {
                    CardData cardData = TeamManager.Instance.CurrentTeam.DancerDataList[i].GetCardData();
                    resultSetting.SetCardData(i, cardData);
                }
            }

            UserMaster.SetActionValue(data.UserActionInfo);

            // ユーザーランクアップ処理
            UserMaster.UserData.UpdateByRankUp(data.AfterRank, data.AfterRankExp, bridgeResultData.AfterMaxExp);

            // カード強化処理
            if (data.AfterCardList != null)
            foreach (var cardData in data.AfterCardList)
            {
                var _cardData = CardManager.Instance.GetCardData(cardData.CardId);

                // The local card level is compared with the server's. Only a level increase
                // rewrites the full status; otherwise only the experience changes.
                if (_cardData.CardLevel < cardData.CardLevel)
                {
                    // The last entry of ResultCardParamsList supplies the stats and needed
                    // experience. For a list of three entries, index 2 is used. An empty list
                    // would give index -1.
                    int stateIndex = cardData.ResultCardParamsList.Length - 1;
                    CardManager.Instance.UpdateCardStatus(cardData.CardId, cardData.CardLevel,
                        cardData.CardExp, cardData.ResultCardParamsList[stateIndex].NeedExp,
                        cardData.ResultCardParamsList[stateIndex].Active, cardData.ResultCardParamsList[stateIndex].Stylish,
                        cardData.ResultCardParamsList[stateIndex].Elegant);
                }
                else
                {
                    CardManager.Instance.UpdateCardExp(cardData.CardId, cardData.CardExp);
                }
            }
            // ソウルリンク処理
            for (int i = 0; i < bridgeResultData.ResulSoulLinkList.Length; i++)
            {
                // For each character in the soul link results, every target's link is replaced
                // with the new level and experience. The needed experience comes from the last row
                // of that target's SoulLinkTable.
                foreach (var x in bridgeResultData.ResulSoulLinkList[i].TargetSoulLinkList)
                {
                    SoulLinkData data1 = new SoulLinkData((CommonEnums.CharacterID)x.TargetID, x.AfterSoulLinkLevel, x.AfterSoulLinkExp, x.SoulLinkTable[x.SoulLinkTable.Length - 1].NeedExp);
                    CharacterManager.Instance.SetSoulLinkData((CommonEnums.CharacterID)bridgeResultData.ResulSoulLinkList[i].CharacterID, data1);
                }
            }

            if (data.KillerTrickResultList != null
                && data.KillerTrickResultList.Length > 0)
            {
                for (int i = 0; i < data.KillerTrickResultList.Length; i++)
                {
                    // Each result hands the earned killer trick to the character whose ID it
                    // carries.
                    CharacterManager.Instance.AddKillerTrick
                    (
                        data.KillerTrickResultList[i].GetKillerTrick,
                        (CommonEnums.CharacterID)data.KillerTrickResultList[i].CharacterId
                    );
                }
            }

            //達成状況確認呼び出し
            SocialPlatformManager social = DontDestroy<SocialPlatformManager>.Instance;
            // The achievement check runs last, after rank, cards, soul links and killer tricks
            // have been updated locally.
            social.CheckAchivement();
        }
        /// <summary>
        /// リザルトの各パラメータ設定
        /// </summary>
        private void InitParam()
        {
            // リザルト設定
            resultSetting.SetResultData(resultData, bridgeResultData);
            // This has to follow SetDanceResultData, because both calls read bridgeResultData.
            resultSetting.SetSoulLink(bridgeResultData.ResulSoulLinkList);
        }
        /// <summary> ページ遷移 </summary>
        private void InitUIPage()
        {
            // ChangeUIPage hides only the page in currentPage, so every page is switched off here
            // first. Otherwise pages left active in the scene would stay visible.
            for (int i = 0; i < switchObj.Length; i++)
            {
                switchObj[i].SetActive(false);
            }
            musicFieldObj.SetActive(true);
            // currentPage starts as Score, so this call hides and then shows the score page.
            ChangeUIPage(ResultPage.Score);
        }

        /// <summary> ページ遷移 </summary>
        /// <param name="page">リザルトページ</param>
        private void ChangeUIPage(ResultPage page)
        {
            // Only the previous page is turned off, which keeps one page visible at a time as long
            // as InitUIPage ran first.
            switchObj[(int)currentPage].SetActive(false);
            currentPage = page;
            switchObj[(int)currentPage].SetActive(true);
            // From the card page onward the field image stays hidden. Only InitUIPage turns it
            // back on.
            if (currentPage == ResultPage.Card) musicFieldObj.SetActive(false);
        }

        /// <summary> 次へ </summary>
        private void NextState()
        {
            // CurrentStateAnimEnd runs first on every call, because of the short-circuit ||. A tap
            // during an animation finishes it and stops there. A tap after that is still blocked
            // while isStateEnd is false, that is, until the state's coroutine returns. Only a tap
            // with nothing running advances the state.
            if (CurrentStateAnimEnd() || !isStateEnd) return;
            int currentState = (int)resultState + 1;

            // Advancing from End stays at End, so a later tap would enter the End case again.
            if (currentState > (int)ResultState.End) currentState = (int)ResultState.End;
            ChangeState((ResultState)currentState);
        }

        /// <summary> 状態を変更する </summary>
        /// <param name="state">リザルト状態</param>
        private void ChangeState(ResultState state)
        {
            resultState = state;

            switch (resultState)
            {
                case ResultState.Score:
                    stateCoroutine = StartCoroutine(ScoreAnim());
                    break;
                case ResultState.PlayerEXP:
                    ChangeUIPage(ResultPage.PlayerReward);
                    stateCoroutine = StartCoroutine(PlayerEXPAnim());
                    break;
                //スキップ可能
                case ResultState.Reward:
                    stateCoroutine = StartCoroutine(RewardAnim());
                    break;

                case ResultState.CardEXP:
                    ChangeUIPage(ResultPage.Card);
                    stateCoroutine = StartCoroutine(CardEXPAnim());
                    break;

                case ResultState.SoulLink:
                    ChangeUIPage(ResultPage.SoulLink);
                    stateCoroutine = StartCoroutine(SoulLinkAnim());
                    break;

                // The End case starts no coroutine, so the check at the bottom finds
                // stateCoroutine null, as the previous WaitStateAnim left it.
                case ResultState.End:

                    SoundManager.SetSoundMode(SoundMode.MENU, true, 0.3f);
                    // Menu sound mode is restored, and the battle's voice and sound-effect cue
                    // sheets are unloaded before the screen is left.
                    SoundManager.UnloadCueSheet(new string[] { "VOICE_DANCE", "SE_DANCE" });

                    // Without a short story, the screen returns to team select. Otherwise it opens
                    // the short story's scene.
                    if(!bridgeResultData.IsShortStory)
                    {
                        ChangeChildScene(SceneManage.Scene.Scenes.TeamSelect, null);
                    }
                    else
                    {
                        // The costume comes from the battle's per-character dictionary, keyed by
                        // the story's character ID. The scenario ID zero-pads both numbers to
                        // three digits: character 12 and story 7 give "sh012_007".
                        var storyScene = new StorySceneData(StorySceneData.SelectMode.MiniEvent, SceneManage.Scene.Scenes.StorySelect)
                        {
                            StoryID = bridgeResultData.ShortStoryID,
                            FieldImageName = resultData.FieldImageName,
                            CostumeID = resultData.characterCostumeIDDict[bridgeResultData.ShortStoryCharaID],
                            ScenarioId = string.Format("sh{0:D3}_{1:D3}", bridgeResultData.ShortStoryCharaID, bridgeResultData.ShortStoryID)
                        };

                        ChangeScene(SceneManage.Scene.Scenes.Story, null, storyScene);
                    }

                    break;

                default:
                    break;
            }

            // Each state that started a coroutine is also watched by WaitStateAnim, which is what
            // keeps NextState blocked until that coroutine ends.
            if (stateCoroutine != null) StartCoroutine(WaitStateAnim());
        }

        /// <summary> 演出終了待ち </summary>
        private IEnumerator WaitStateAnim()
        {
            // Lowering the flag here, at the first step of the coroutine, means NextState refuses
            // to advance until the state's coroutine, including its popups, has ended.
            isStateEnd = false; // 演出終了のフラグを下げる

            // Yielding a Coroutine object waits until that coroutine has finished.
            yield return stateCoroutine;
            stateCoroutine = null; // nullにして明示的に演出が終わったことを表す

            isStateEnd = true; // 演出終了のフラグを立てる
        }

        /// <summary> 演出の終了していないものがあったら即終了させる </summary>
        /// <returns>演出が継続していたらtrue、演出が終了していたらfalse</returns>
        private bool CurrentStateAnimEnd()
        {
            // 演出が終わってない項目があったら全部終わらせてアニメーションが終了信号を出してないものはなかったことにする
            switch (resultState)
            {
                // Each case returns true when this call had to end an unfinished animation, so
                // NextState does not advance on the same tap. Score, PlayerEXP and Reward are
                // ended by setting their flag, and CardEXP and SoulLink through their skip
                // methods.
                case ResultState.Score:
                    if (!resultSetting.IsScoreAnimEnd)
                    {
                        resultSetting.IsScoreAnimEnd = true;
                        return true;
                    }
                    break;
                case ResultState.PlayerEXP:
                    if (!resultSetting.IsPlayerEXPAnimEnd)
                    {
                        resultSetting.IsPlayerEXPAnimEnd = true;
                        return true;
                    }
                    break;
                case ResultState.Reward:
                    if (!resultSetting.IsRewardAnimEnd)
                    {
                        resultSetting.IsRewardAnimEnd = true;
                        // After the flag is raised, RewardAnim stops the inner reward coroutine.
                        // SkipReward is called at once, in the same step.
                        resultSetting.SkipReward();
                        return true;
                    }
                    break;
                case ResultState.CardEXP:
                    // CardEXP and SoulLink are checked through methods on resultSetting, while the
                    // earlier states use settable flags.
                    if (!resultSetting.IsCardEXPAnimEnd()) // カードの経験値演出はスキップ可能
                    {
                        resultSetting.SkipCardEXPAnim();
                        return true;
                    }
                    break;
                case ResultState.SoulLink:
                    if (!resultSetting.IsSoulLinkEXPAnimEnd()) // ソウルリンクの演出はスキップ可能
                    {
                        resultSetting.SkipSoulLinkEXPAnim();
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary> スコア演出 </summary>
        private IEnumerator ScoreAnim()
        {
            // The score animation is waited for in full before the works-mission reward popup,
            // which opens only when there are rewards.
            yield return resultSetting.OnScoreAnim();
            if (bridgeResultData.WorksMissionRewards != null &&
                bridgeResultData.WorksMissionRewards.Length > 0)
                yield return DontDestroy<PopupManager>.Instance.IEOpenRewardPopup(bridgeResultData.WorksMissionRewards,
                    string.Empty);
        }

        /// <summary> プレイヤーの経験値演出 </summary>
        private IEnumerator PlayerEXPAnim()
        {
            SoundManager.PlaySe("SE_SYS_STATUS_UP_PLAYEREX");

            // The gauge is started without waiting. The end of the animation is detected below
            // through the IsPlayerEXPAnimEnd flag, which a skip tap can also raise.
            resultSetting.OnPlayerEXPAnim(bridgeResultData.BeforeRank, bridgeResultData.AfterRank, bridgeResultData.BeforeExp, bridgeResultData.AfterExp, bridgeResultData.ExpTable); // リザルト設定

            // Waits until the flag is raised, whether by the animation or by CurrentStateAnimEnd
            // on a tap.
            yield return new WaitWhile(() => !resultSetting.IsPlayerEXPAnimEnd);

            SoundManager.Stop(SoundCategory.SE);

            // The rank-up popup comes before the main story reward popup, and each is waited for
            // until it closes.
            if (bridgeResultData.RankUpData != null)
            {
                // ランクアップ演出
                yield return WaitLevelUpPopup(ResultPopupType.UserRank, bridgeResultData.RankUpData);
            }

            if (bridgeResultData.MainStoryRewards != null &&
                bridgeResultData.MainStoryRewards.Length > 0)
                yield return DontDestroy<PopupManager>.Instance.IEOpenRewardPopup(bridgeResultData.MainStoryRewards,
                    string.Empty);

            NextState();
        }

        /// <summary> ミッション演出 </summary>
        private IEnumerator RewardAnim()
        {
            // The reward animation runs as a separate coroutine, so a skip can cut it off. Once
            // the flag is raised, StopCoroutine ends it even if it is midway.
            Coroutine reward = StartCoroutine(resultSetting.OnRewardAnim());
            yield return new WaitWhile(() => !resultSetting.IsRewardAnimEnd);
            StopCoroutine(reward);
        }

        /// <summary> カードの経験値演出 </summary>
        private IEnumerator CardEXPAnim()
        {
            SoundManager.PlaySe("SE_SYS_STATUS_UP_CHARA");
            // Every card's gauge is started in the same frame, and all of them are then waited on
            // together.
            for (int i = 0; i < bridgeResultData.GetCardData.Length; i++)
            {
                resultSetting.OnCardEXPAnim(i, bridgeResultData.GetCardData[i].BeforeLevel, bridgeResultData.GetCardData[i].AfterLevel, bridgeResultData.GetCardData[i].BeforeCardExp, bridgeResultData.GetCardData[i].AfterCardExp, bridgeResultData.GetCardData[i].CardExpTable); // リザルトの設定
            }

            // Waits until resultSetting reports every card's gauge as finished, or until a skip
            // forced them to finish.
            yield return new WaitWhile(() => !resultSetting.IsCardEXPAnimEnd());

            SoundManager.Stop(SoundCategory.SE);

            // One level-up popup is shown per card. Each must close before the next one opens.
            if (bridgeResultData.CardLevelUpDataList != null && bridgeResultData.CardLevelUpDataList.Count > 0)
            {
                // レベルアップ演出
                for (int i = 0; i < bridgeResultData.CardLevelUpDataList.Count; i++)
                {
                    ResultPopupType type = ResultPopupType.CardLevel;
                    CardLevelUpData data = bridgeResultData.CardLevelUpDataList[i];
                    yield return WaitLevelUpPopup(type, null, data, null);
                }
            }
        }

        /// <summary> ソウルリンクの演出 </summary>
        private IEnumerator SoulLinkAnim()
        {
            SoundManager.PlaySe("SE_SYS_STATUS_UP_HEART");

            // The soul link gauges start without waiting. The loop below waits for them to finish.
            resultSetting.OnSoulLinkAnim(bridgeResultData.ResulSoulLinkList); // リザルト設定

            yield return new WaitWhile(() => !resultSetting.IsSoulLinkEXPAnimEnd());

            SoundManager.Stop(SoundCategory.SE);

            // Soul link level-up popups open one after another, followed by the soul link story
            // rewards, if there are any.
            if (bridgeResultData.SoulLinkLevelUpList != null && bridgeResultData.SoulLinkLevelUpList.Count > 0)
            {
                // ソウルリンクレベルアップ演出
                for (int i = 0; i < bridgeResultData.SoulLinkLevelUpList.Count; i++)
                {
                    var type = ResultPopupType.SoulLink;
                    var data = bridgeResultData.SoulLinkLevelUpList[i];

                    yield return WaitLevelUpPopup(type, null, null, data);
                }
            }

            if (bridgeResultData.SoulLinkStoryRewards != null &&
                bridgeResultData.SoulLinkStoryRewards.Length > 0)
                yield return DontDestroy<PopupManager>.Instance.IEOpenRewardPopup(bridgeResultData.SoulLinkStoryRewards,
                    string.Empty);
        }

        /// <summary> レベルアップポップアップが終わる待つ </summary>
        /// <param name="type">ポップアップのタイプ</param>
        /// <param name="rankData">ランクアップデータ</param>
        /// <param name="cardData">カードレベルアップデータ</param>
        /// <param name="soulLinkData">ソウルリンクランクアップデータ</param>
        private IEnumerator WaitLevelUpPopup(ResultPopupType type, RankUpData rankData = null, CardLevelUpData cardData = null, SoulLinkLevelUpData soulLinkData = null)
        {
            bool isPopupEnd = false;

            // The popup is created from the resultPopup prefab by the popup manager, and its Popup
            // component is treated as a ResultPopup.
            PopupAnimatorCustom popupAnimatorCustom = DontDestroy<PopupManager>.Instance.CreateCustomDialog(resultPopup);
            ResultPopup popup = (ResultPopup)popupAnimatorCustom.Popup;

            // Initialize is called only when the type matches non-null data. A type with no
            // matching data opens the popup without initialising it.
            if (type == ResultPopupType.UserRank && rankData != null)
            {
                popup.Initialize(rankData);
            }
            else if (type == ResultPopupType.CardLevel && cardData != null)
            {
                popup.Initialize(cardData);
            }
            else if (type == ResultPopupType.SoulLink && soulLinkData != null)
            {
                popup.Initialize(soulLinkData);
            }

            // Only the completion of Open is used. It raises isPopupEnd and destroys the dialog's
            // GameObject, and the values it emits are ignored.
            popup.Open(false).Subscribe(x => { },() =>
            {
                isPopupEnd = true;
                Destroy(popupAnimatorCustom.gameObject);
            }).AddTo(this);

            // Keeps the calling coroutine here until the popup's Open stream has completed.
            yield return new WaitWhile(() => !isPopupEnd);
        }

        /// <summary>
        /// 破棄
        /// </summary>
        private void OnDestroy()
        {
            // References to the scene data, the server result and the running coroutine are
            // dropped when the screen is destroyed.
            sceneData = null;
            bridgeResultData = null;
            resultData = null;
            stateCoroutine = null;
        }
    }
}

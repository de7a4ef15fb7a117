/*
 * Runs the errand menu scene. Init loads the relation-tag and voice-label tables from Resources,
 * starts preloading two voice cue sheets and requests errand info. The response fills the two
 * member slots and builds one ErrandCell per offered errand; when a previous result is present, a
 * reward popup and then a status popup are shown in turn. The chosen ids live in firstCharacterId
 * and secondCharacterId, and every change goes through SetMemberData, which swaps the slots rather
 * than placing one character twice, then refreshes the relation tag. ChangeUIs(true) shrinks the
 * left member area to 0.65, shifts it -65 on x, blocks it and raises the right canvas;
 * ChangeUIs(false) reverses this and clears errand selections. ExecutionErrand checks action value
 * against the selected cost, sends the request, then plays an SE and both voices before going to
 * Home.
 */
using CommonEnums;
using Game.Require;
using VELBEVEX.Excel;
using VELBEVEX.Network;
using ValdeNor;
using ValdeNor.Character;
using ValdeNor.UI;
using ValdeNor.User;
using SceneManage;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using static CommonEnums.CommonEnums;
using static CRI.Adx2.SoundManager;
using static CRI.Adx2.SoundUtility;

namespace ValdeNor.Menu
{
    /// <summary>
    /// Menu画面－お使いシーンクラス
    /// </summary>
    public partial class Errand : MenuChildScene
    {
        #region 定数

        /// <summary>
        /// 仲良しタグデータへのパス
        /// </summary>
        private const string relationTagDataPath = "RelationTagData";

        /// <summary>
        /// お使い用掛け声データへのパス
        /// </summary>
        private const string errandVoiceLabelDataPath = "ErrandVoiceLabelData";

        #endregion

        #region インスペクタからセットされる変数たち

        /// <summary>
        /// メンバーボタン１
        /// </summary>
        [SerializeField]
        private Button firstMemberButton = default;

        /// <summary>
        /// メンバーボタン２
        /// </summary>
        [SerializeField]
        private Button secondMemberButton = default;

        /// <summary>
        /// メンバー１名前
        /// </summary>
        [SerializeField]
        private Text firstMemberText = default;

        /// <summary>
        /// メンバー２名前
        /// </summary>
        [SerializeField]
        private Text secondMemberText = default;

        /// <summary>
        /// メンバー1のキャラクターイメージ
        /// </summary>
        [SerializeField]
        private Image firstCharaImage = default;

        /// <summary>
        /// メンバー2のキャラクターイメージ
        /// </summary>
        [SerializeField]
        private Image secondCharaImage = default;

        /// <summary>
        /// 仲良しタグのテキスト
        /// </summary>
        [SerializeField]
        private Text relationTagText = default;

        /// <summary>
        /// 左側のキャンバスコンポーネント
        /// </summary>
        [SerializeField]
        private Canvas canvasMemberSelect = default;

        /// <summary>
        /// 左の領域
        /// </summary>
        [SerializeField]
        private RectTransform leftField = default;

        /// <summary>
        /// メンバー選択ブロック用オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject memberSelectBlockObj = default;

        /// <summary>
        /// 右側のキャンバスコンポーネント
        /// </summary>
        [SerializeField]
        private Canvas canvasErrandSelect = default;

        /// <summary>
        /// 右の領域
        /// </summary>
        [SerializeField]
        private RectTransform rightField = default;

        /// <summary>
        /// お使い選択ブロック用オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject errandSelectBlockObj = default;

        /// <summary>
        /// お手伝い決定ボタン
        /// </summary>
        [SerializeField]
        private Button decideButton = default;

        /// <summary>
        /// お使いセルプレハブ
        /// </summary>
        [SerializeField]
        private ErrandCell errandCell = default;

        /// <summary>
        /// 生成先の親オブジェクト
        /// </summary>
        [SerializeField]
        private Transform content = default;

        /// <summary>
        /// メンバー選択ポップアッププレファブ
        /// </summary>
        [SerializeField]
        private MemberSelectPopup memberSelectPopupPrefab = default;

        /// <summary>
        /// カットインブロック用画像オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject cutInBlockImage = default;

        /// <summary>
        /// お使い報酬ポップアッププレファブ
        /// </summary>
        [SerializeField]
        private ErrandRewardPopup errandRewardPopupPrefab = default;

        /// <summary>
        /// お使い結果ポップアッププレファブ
        /// </summary>
        [SerializeField]
        private ErrandSoulLinkPopup errandSoulLinkPopupPrefab = default;

        #endregion

        #region メンバー変数

        /// <summary>
        /// 仲良しタグデータ
        /// </summary>
        private RelationTagData relationTagData = default;

        /// <summary>
        /// お使い用掛け声音声データ
        /// </summary>
        private ErrandVoiceLabelData errandVoiceLabelData = default;

        /// <summary>
        /// １人目のキャラID
        /// </summary>
        private int firstCharacterId = -1;

        /// <summary>
        /// ２人目のキャラID
        /// </summary>
        private int secondCharacterId = -1;

        /// <summary>
        /// 右側のお使い選択UIのサイズ（左に意識が行くようにするため）
        /// </summary>
        private readonly Vector3 errandSelectScale = new Vector3(0.65f, 0.65f, 1f);

        /// <summary>
        /// UIの進行状況管理
        /// progressNum =
        /// 0:メンバー選択＆お使い選択まで
        /// 1:お使い確認まで
        /// </summary>
        private int progressNum = 0;

        /// <summary>
        /// 音声データロード完了したかどうか
        /// </summary>
        private bool isCueLoaded = false;

        /// <summary>
        /// お使いセルの配列
        /// </summary>
        private ErrandCell[] errandCellArray = new ErrandCell[0];

        /// <summary>
        /// お使い結果ポップアップのPopupAnimatorCustomコンポーネント
        /// </summary>
        private PopupAnimatorCustom popupAnimCustom = default;

        /// <summary>
        /// お使い結果ポップアップ（親パーツ（ステータス変更ログ）管理のため、ここに）
        /// </summary>
        private ErrandSoulLinkPopup soulLinkPopup = default;

        /// <summary>
        /// キャラIDをお使い開始リクエストデータに渡すために、ここに格納しなおし
        /// </summary>
        private readonly int[] charaIdArray = { 1, 2 };

        #endregion

        #region 初期化系

        /// <summary>
        /// 初期処理
        /// </summary>
        /// <param name="initEndEvent">初期処理が完了した時に実行する処理</param>
        public override void Init(System.Action initEndEvent = null)
        {
            //転送データセット
            relationTagData = Resources.Load<RelationTagData>(relationTagDataPath);
            // Both tables must be loaded before SetErrandData runs, because the response handler
            // calls SetMemberData, which reads relationTagData through SetRelationTag.
            errandVoiceLabelData = Resources.Load<ErrandVoiceLabelData>(errandVoiceLabelDataPath);

            // The screen starts in the member-selection layout: the right errand list is shrunk to
            // 0.65 scale, the same scale ChangeUIs(false) gives it.
            rightField.transform.localScale = errandSelectScale;

            memberSelectBlockObj.SetActive(false);
            // With the left block off and the right block on, only member selection takes input at
            // first; ChangeUIs always sets these two blocks to opposite states.
            errandSelectBlockObj.SetActive(true);

            //お使い掛け声データを事前に読み込んでおく
            LoadCueSheet(new[] { "VOICE_PART", "VOICE_DANCE" }, status =>
            {
                //事前に読んだ分のシートが全部ロード完了しているならフラグをtrueに
                if (status == CRI.Adx2.SoundLoader.ErrorStatus.None)
                {
                    // The flag is set only on None. On any other status it stays false and
                    // PlayCharaVoice skips every voice without raising an error.
                    isCueLoaded = true;
                }
            });

            //お使いデータをセット
            SetErrandData(initEndEvent);
        }

        /// <summary>
        /// 各データ生成
        /// </summary>
        private void SetErrandData(System.Action initEndEvent = null)
        {
            //お使い情報リクエスト
            var errandInfo = new ErrandInfo();
            // The onNext handler runs before the completion handler, so members and cells exist by
            // the time SetUIs and base.Init run, and initEndEvent fires only after this request
            // completes.
            errandInfo.OnRequestAsObservable().Subscribe(nwData =>
            {
                //キャラクター情報セット
                SetMemberData(0, nwData.ResponseData.CharacterId[0]);
                // At the first call secondCharacterId is still -1, so slot 0 is set directly; in
                // this second call an id equal to slot 0's takes the swap path in SetMemberData.
                SetMemberData(1, nwData.ResponseData.CharacterId[1]);

                //必要なセル数が変わる可能性があるので、一応配列化
                errandCellArray = new ErrandCell[nwData.ResponseData.ErrandList.Length];
                // The array is sized from the response, so an empty ErrandList leaves it empty and
                // the later loops over cells do nothing.
                for (int i = 0; i < nwData.ResponseData.ErrandList.Length; i++)
                {
                    //お使い選択肢セル
                    var tempObj = Instantiate(errandCell);
                    // A clone keeps the prefab's active state, so each one is switched on before
                    // use.
                    tempObj.gameObject.SetActive(true);
                    // Passing false for worldPositionStays keeps the cell's local layout values
                    // when it is placed under the list content.
                    tempObj.transform.SetParent(content, false);
                    // Initialize also hooks the cell's Toggle so that IsToggleOn follows it.
                    tempObj.Initialize(nwData.ResponseData.ErrandList[i].ErrandId, nwData.ResponseData.ErrandList[i].Title, nwData.ResponseData.ErrandList[i].Cost, nwData.ResponseData.ErrandList[i].TimeRequired);
                    // Cells are kept in response order, and ExecutionErrand takes the first one
                    // whose IsToggleOn is true.
                    errandCellArray[i] = tempObj;
                }

                //帰ってきたお手伝い結果が、空じゃなければ出す
                if (nwData.ResponseData.ErrandResult != null && nwData.ResponseData.ErrandResult.SuccessType != 0)
                {
                    // This runs as a coroutine so the reward and status popups can wait for each
                    // other without holding up this handler. It is skipped when no result came
                    // back or SuccessType is 0.
                    StartCoroutine(SetResultData(nwData.ResponseData.ErrandResult));
                }
            }, () =>
            {
                SetUIs();
                // initEndEvent is handed to base.Init here, not in Init, so the menu's completion
                // callback waits for the errand data.
                base.Init(initEndEvent);
            }).AddTo(this);
        }

        #endregion

        #region UI操作系

        /// <summary>
        /// ポップアップ表示（メンバー選択）
        /// </summary>
        /// <param name="buttonType"></param>
        /// <param name="id"></param>
        /// <param name="changeCharaId"></param>
        private void ShowPopup(int buttonType, int id, int changeCharaId)
        {
            var newPopup = PopupManager.Instance.CreateCustomDialog(memberSelectPopupPrefab);
            // The Popup component is cast to MemberSelectPopup, so the prefab must carry that
            // type.
            var popup = (MemberSelectPopup)newPopup.Popup;
            // The popup emits the chosen character id, or -1 when nothing should change. When the
            // sequence completes, the dialog object is destroyed.
            popup.Initialize(id, changeCharaId).Open().Subscribe(x =>
            {
                //-1じゃなければ、変更処理
                if (x != -1)
                {
                    // buttonType is the slot the popup was opened from: 0 for the first member, 1
                    // for the second.
                    SetMemberData(buttonType, x);
                }
            }, () =>
            {
                //任意の破棄処理
                Destroy(newPopup.gameObject);
            }).AddTo(this);
        }

        /// <summary>
        /// メンバー変更
        /// </summary>
        /// <param name="buttonType"></param>
        /// <param name="id"></param>
        private void SetMemberData(int buttonType, int id)
        {
            // Any other buttonType changes no slot but still re-checks the relation tag below.
            if (buttonType == 0)
            {
                //ポップアップのキャラと一緒だったら入れ替える
                if (secondCharacterId == id)
                {
                    // Choosing the character already in slot 1 swaps the slots. For example, with
                    // first 3 and second 5, choosing 5 here gives first 5 and second 3, and no
                    // bust-up is reloaded because the sprites swap too.
                    ChangeCharacter();
                }
                else
                {
                    //キャラのIDに対応したデータをセットする
                    firstCharacterId = id;
                    // Loads the bust-up for the new id into the first slot's Image; the name is
                    // set separately below.
                    CharacterManager.Instance.LoadCharaBustUp(firstCharacterId, firstCharaImage);
                    // Enum.ToObject turns the int into a CharacterID for the full-name lookup, and
                    // it converts even a value that has no named member.
                    CharacterID charaId = (CharacterID)System.Enum.ToObject(typeof(CharacterID), firstCharacterId);
                    firstMemberText.text = GetCharacterFullName(charaId);
                }
            }
            else if (buttonType == 1)
            {
                //ポップアップのキャラと一緒だったら入れ替える
                if (firstCharacterId == id)
                {
                    // This mirrors the slot 0 case: choosing slot 0's character here swaps the two
                    // slots.
                    ChangeCharacter();
                }
                else
                {
                //キャラのIDに対応したデータをセットする
                secondCharacterId = id;
                    CharacterManager.Instance.LoadCharaBustUp(secondCharacterId, secondCharaImage);
                    CharacterID charaId = (CharacterID)System.Enum.ToObject(typeof(CharacterID), secondCharacterId);
                    secondMemberText.text = GetCharacterFullName(charaId);
                }
            }

            //相性チェック
            SetRelationTag();
        }

        /// <summary>
        /// 仲良しタグを取得する
        /// </summary>
        private void SetRelationTag()
        {
            //idの組が一致するものがあるかチェック
            var tempData = relationTagData.param.FirstOrDefault(data => ((data.CharacterID_1 == firstCharacterId || data.CharacterID_2 == firstCharacterId)
                                                                        && (data.CharacterID_1 == secondCharacterId || data.CharacterID_2 == secondCharacterId)));

            // A pair matches in either order, so a row (5, 3) matches first 3 and second 5. The
            // first matching row supplies the text, and no match clears it.
            relationTagText.text = tempData != null ? tempData.Relation : string.Empty;
        }

        /// <summary>
        /// キャラクターを変える（Excelの特性上IDがかみ合わないので番号と画像を交互に当てる必要がある）
        /// </summary>
        private void ChangeCharacter()
        {
            //IDを入れ替え
            int tempId = firstCharacterId;
            // Only ids, sprites and names are exchanged, and nothing is reloaded, so both slots
            // must already be filled for the swap to show the right images.
            firstCharacterId = secondCharacterId;
            secondCharacterId = tempId;

            //表示用のイメージとテキストを入れ替え
            var tempSprite = firstCharaImage.sprite;
            firstCharaImage.sprite = secondCharaImage.sprite;
            secondCharaImage.sprite = tempSprite;

            var tempString = firstMemberText.text;
            firstMemberText.text = secondMemberText.text;
            secondMemberText.text = tempString;
        }

        /// <summary>
        /// UIの切り替え
        /// </summary>
        private void ChangeUIs(bool isErrandSelect)
        {
            //左領域の操作を無効にする
            memberSelectBlockObj.SetActive(isErrandSelect);

            //右領域の操作を無効にする
            errandSelectBlockObj.SetActive(!isErrandSelect);

            //左領域の大きさを変える
            leftField.transform.localScale = (isErrandSelect
                                              ? errandSelectScale
                                              : Vector3.one);

            //左領域を少し右に寄せる
            leftField.anchoredPosition = (isErrandSelect
                                          ? new Vector2(-65f, 0f)
                                          : Vector2.zero);

            //右領域の大きさを変える
            rightField.transform.localScale = (isErrandSelect
                                               ? Vector3.one
                                               : errandSelectScale);

            //左領域のSortingOrder
            canvasMemberSelect.sortingOrder = (isErrandSelect
                                               ? 0
                                               : 1);

            //右領域のSortingOrder
            canvasErrandSelect.sortingOrder = (isErrandSelect
                                               ? 1
                                               : 0);

            //決定ボタンの操作を可能にする
            decideButton.interactable = !isErrandSelect;

            //お使い内容の切り替え時、違うお使いを選択中だとわかりづらくなるので、選択を解除
            if (!isErrandSelect)
            {
                //ONになっている物を解除する（配列のTrueを外すだけ ※オブジェクトのOffはしない）
                for (int i = 0; i < errandCellArray.Length; i++)
                {
                    // This runs only when switching back to member selection. It clears each
                    // cell's IsToggleOn and its selection mark, so a choice made earlier does not
                    // carry over into ExecutionErrand.
                    errandCellArray[i].SetToggleOff();
                }
            }
        }

        #endregion

        #region データ変更を伴う操作系

        /// <summary>
        /// お使い実行
        /// </summary>
        private void ExecutionErrand()
        {
            //どのお使いにチェックが入ってるか
            var selectedErrand = errandCellArray.FirstOrDefault(x => x.IsToggleOn);

            //行動値チェック
            if (UserMaster.UserData.CurrentActionValue >= selectedErrand.Cost)
            {
                //お使い実行リクエスト
                charaIdArray[0] = firstCharacterId; //コスト1以下に対応のためにキャラIDをここに格納しなおし
                // The same array is overwritten before every request, so its starting values 1 and
                // 2 are not the ones sent; slot order 0 then 1 is kept.
                charaIdArray[1] = secondCharacterId;
                // This is reached only when CurrentActionValue is at least the cell's Cost. A
                // value of 3 with cost 3 proceeds; a value of 2 with cost 3 opens the recovery
                // window instead.
                var errandExecution = new ErrandExecution(charaIdArray, selectedErrand.ErrandId);
                errandExecution.OnRequestAsObservable().Subscribe(nwData =>
                {
                    // RemainingTime from the response is passed unchanged to schedule the
                    // errand-completed local notification.
                    LocalNotificationManager.Instance.RegisterErrandCompletedNotification(nwData.ResponseData.RemainingTime);
                }, () =>
                {
                    //決定時SE再生
                    PlaySe("SE_SYS_OTSUKAI", 0f, 0f, 0f, 1f, 0f, null, null);

                    // Called from onCompleted, so it follows a finished request. SetCharacterVoice
                    // blocks input with cutInBlockImage, plays the first voice, waits 2.5 s, plays
                    // the second, waits another 2.5 s and then changes to Home, about 5 s in all.
                    StartCoroutine(SetCharacterVoice());
                }).AddTo(this);
            }
            else
            {
                //行動値自動回復オススメウィンドウ生成
                MenuController.CommonParamsControl.CreateRecoveryActionValueInfo(false);
            }
        }

        /// <summary>
        /// 各キャラの声を再生する
        /// </summary>
        /// <returns>各キャラの声を再生するコルーチン</returns>
        private IEnumerator SetCharacterVoice()
        {
            //操作をブロックしておく
            cutInBlockImage.SetActive(true);

            //１人目の声再生
            PlayCharaVoice(firstCharacterId);

            //2.5秒待つ
            yield return new WaitForSeconds(2.5f);

            //２人目の声再生
            PlayCharaVoice(secondCharacterId);

            //2.5秒待つ
            yield return new WaitForSeconds(2.5f);

            //画面切り替え
            ChangeChildScene(SceneManage.Scene.Scenes.Home);
        }

        /// <summary>
        /// キャラクターの声を再生
        /// </summary>
        /// <param name="charaId"></param>
        private void PlayCharaVoice(int charaId)
        {
            //音声データのロードが完了しているなら再生
            if (isCueLoaded)
            {
                //ランダムに声を抽出
                int randNum = UnityEngine.Random.Range(0, 3);
                // Keeps this character's rows and indexes them with randNum, which Random.Range(0,
                // 3) limits to 0, 1 or 2, so each character needs at least three rows. When
                // isCueLoaded is false, no voice plays.
                var voiceData = errandVoiceLabelData.param.Where(x => x.CharacterID == charaId).ToArray();

                //声の再生
                PlayVoice(voiceData[randNum].VoiceLabel);
            }
        }

        #endregion

        #region コールバック系

        /// <summary>
        /// 戻る操作時のコールバック
        /// </summary>
        private void BackToChapterSelect()
        {
            // Restores the member-selection layout, which also clears the errand toggles.
            ChangeUIs(false);
            // The handler removes itself, so it runs once for each time it is added to the
            // SceneLoader event.
            SceneLoader.Instance.PrevSceneEvent -= BackToChapterSelect;
            // progressNum steps back one stage, for example from 1 (confirmation) to 0
            // (selection).
            progressNum--;
        }
        #endregion

        #region お使い結果を出すコルーチン

        /// <summary>
        /// お使い結果を表示する
        /// </summary>
        /// <param name="data"></param>
        private IEnumerator SetResultData(ErrandInfo.ResponseBody.BasicData.ErrandResultData data)
        {
            //ポップアップ開いて、一時変数にコンポーネントを入れておく
            popupAnimCustom = PopupManager.Instance.CreateCustomDialog(errandSoulLinkPopupPrefab);
            // Both are kept in fields because ShowSoulLinkPopup opens this popup later and
            // destroys popupAnimCustom's object when it closes.
            soulLinkPopup = (ErrandSoulLinkPopup)popupAnimCustom.Popup;
            // The status popup is created and filled now, but it is opened only after the reward
            // popup has closed.
            soulLinkPopup.Initialize(data);

            //最初に成功とか結果を出す
            yield return ShowRewardPopup(data);

            //次にステータス変更等を出す
            yield return ShowSoulLinkPopup(data);
        }

        /// <summary>
        /// まずはアイテム報酬のポップアップを出す
        /// </summary>
        /// <param name="data"></param>
        private IEnumerator ShowRewardPopup(ErrandInfo.ResponseBody.BasicData.ErrandResultData data)
        {
            // This local flag is set in the completion handler; WaitWhile checks it every frame,
            // which keeps SetResultData from opening the status popup early.
            bool isRewardPopupEnd = false;
            var newPopup = PopupManager.Instance.CreateCustomDialog(errandRewardPopupPrefab);
            var rewardPopup = (ErrandRewardPopup)newPopup.Popup;
            // Emitted values are ignored; only completion ends the wait.
            rewardPopup.Initialize(data).Open().Subscribe(x =>
            {
            }, () =>
            {
                //任意の破棄処理
                Destroy(newPopup.gameObject);
                isRewardPopupEnd = true;

            }).AddTo(this);

            //ポップアップが終了するまで待つ
            yield return new WaitWhile(() => isRewardPopupEnd == false);
        }

        /// <summary>
        /// 次にステータス変更ポップアップを出す
        /// </summary>
        /// <param name="data"></param>
        private IEnumerator ShowSoulLinkPopup(ErrandInfo.ResponseBody.BasicData.ErrandResultData data)
        {
            bool isSoulLinkPopupEnd = false;
            // Opens the popup built in SetResultData; on completion its dialog object is destroyed
            // and the coroutine ends.
            soulLinkPopup.Open().Subscribe(x =>
            {
            }, () =>
            {
                //任意の破棄処理
                Destroy(popupAnimCustom.gameObject);
                isSoulLinkPopupEnd = true;

            }).AddTo(this);

            //ポップアップが終了するまで待つ
            yield return new WaitWhile(() => isSoulLinkPopupEnd == false);
        }

        #endregion

        private void OnDestroy()
        {
            // Removing the handler from the SceneLoader singleton stops it from calling into this
            // destroyed scene. Removing a delegate that was never added has no effect.
            SceneLoader.Instance.PrevSceneEvent -= BackToChapterSelect;
        }
    }
}

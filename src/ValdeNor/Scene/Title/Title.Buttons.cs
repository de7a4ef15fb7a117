/*
 * Runs the title screen. Start fills the labels, wires the buttons, registers the push token
 * handler, starts the blinking START logo and the sounds, and only then sets IsInitEnd. The start
 * button leads into GameStart once, guarded by isStart. From then on, the cache clear and data
 * transfer buttons no longer act. FirstStart shows the terms popup, and closing it reveals two
 * はじめから buttons. Whichever is pressed first picks either the tutorial download or the First
 * download followed by LoadMenuSound. The third action given to each download replays the title
 * call and BGM around Retry.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;
using CRI.Adx2;
using ValdeNor.User;
using ValdeNor.LocalizeText;
using ValdeNor.UI;
using ValdeNor.Download;
using Firebase.Messaging;

namespace ValdeNor.Scene.Title
{
    public partial class Title
    {
        /// <summary>STARTロゴの点滅</summary>
        Tween startLogoTween = null;

        //=========================================================================
        //= 画面の準備
        //=========================================================================

        /// <summary>
        /// 文言とボタンを設定し、タイトルコールとBGMを鳴らして初期化を終える
        /// </summary>
        void Start()
        {
            version.text = "Ver." + Application.version;
            playerIDLabel.text = LocalizeTextManager.GetText(TextType.Title.PlayerID);
            // Hides the ID and its label until a player ID exists. The same method is also handed
            // to the transfer popup, so the shown ID follows a data takeover.
            SetPlayerID();
            firstTimeText.text = LocalizeTextManager.GetText(TextType.Title.FromTheBeginning);
            firstInheritanceText.text = LocalizeTextManager.GetText(TextType.Title.FromTheBeginning);
            inheritanceButtonTitle.text = LocalizeTextManager.GetText(TextType.Title.DataTakeover);
            variousTermsButtonText.text = LocalizeTextManager.GetText(TextType.Title.VariousTerms);
            corporationInfo.text = LocalizeTextManager.GetText(TextType.Title.GarvetraInfo);

            // はじめからの選択は初回の規約同意の後にだけ出す
            firstTimeButton.gameObject.SetActive(false);
            firstInheritanceButton.gameObject.SetActive(false);

            // Pressing again is harmless because OnClickStart returns at once after the first
            // press.
            startButton.OnClickAsObservable().Subscribe(_ => OnClickStart()).AddTo(this);
            // Cache clear and transfer work only until the game has been started.
            cacheClearButton.OnClickAsObservable().Where(_ => !isStart).Subscribe(_ => ConfirmClearCache()).AddTo(this);
            // The subscription is kept in transferDispose so that OnClickStart can cut the
            // transfer button off when the game starts.
            transferDispose = inheritanceButton.OnClickAsObservable().Subscribe(_ => OpenTransferPlayPopup(SetPlayerID)).AddTo(this);
            policyButton.OnClickAsObservable().Subscribe(_ => OpenVariousTermsPopup()).AddTo(this);
            corporationInfoButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(corporationInfoURL)).AddTo(this);

            // Removing before adding leaves exactly one registration of the static handler, even
            // if Start runs again on a reloaded title scene; removing a handler that is not
            // registered does nothing.
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;

            // Fades the logo's alpha to 0.2 over one second and back again. A loop count of -1
            // repeats this until OnClickStart kills the tween.
            startLogoTween = startLogo.DOFade(0.2f, 1.0f).SetLoops(-1, LoopType.Yoyo);

            PlayTitleCall();
            PlayBGM();

            // Set last, so anything waiting on IsInitEnd sees the buttons wired and the sounds
            // already started.
            IsInitEnd = true;
        }

        /// <summary>プレイヤーIDの表示 (ユーザー作成前は出さない)</summary>
        void SetPlayerID()
        {
            string id = UserMaster.UserSaveData.PlayerId;
            playerID.text = id;
            // A null or empty ID hides both the label and the value; any other ID shows both.
            playerIDLabel.gameObject.SetActive(!string.IsNullOrEmpty(id));
            playerID.gameObject.SetActive(!string.IsNullOrEmpty(id));
        }

        /// <summary>プッシュ通知の登録トークン</summary>
        static void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            Debug.Log("Received Registration Token: " + token.Token);
        }

        //=========================================================================
        //= ボタン
        //=========================================================================

        /// <summary>
        /// ゲーム開始 (1回だけ)
        /// </summary>
        void OnClickStart()
        {
            // Guards against double taps: only the first press gets past this point, so GameStart
            // is reached once per title screen.
            if (isStart)
            {
                return;
            }
            isStart = true;
            // Disposing this stops the transfer popup from opening while the game is starting. The
            // cache clear button is held off by its own isStart filter.
            transferDispose.Dispose();

            // Stops the title call so that it does not overlap the start sound effect. It is set
            // to null so a later stop is not attempted on it again.
            if (titleCall != null)
            {
                SoundManager.Stop(titleCall);
                titleCall = null;
            }
            SoundUtility.PlaySE(startSE);

            // The logo stops blinking and stays lit while the game starts.
            startLogoTween.Kill();
            startLogo.DOFade(1.0f, 0.1f);

            // GameStart is also the entry point that Retry uses after a failure.
            GameStart();
        }

        /// <summary>
        /// キャッシュクリアの確認 (はいで削除して結果を出す)
        /// </summary>
        void ConfirmClearCache()
        {
            var dialog = PopupManager.Instance.CreateDefaultDialog();
            // Only a result of 1 goes on to clear the cache and open the result dialog. Any other
            // result ends with nothing done.
            dialog.OpenYesNo(LocalizeTextManager.GetText(TextType.Title.CacheClearTitle), LocalizeTextManager.GetText(TextType.Title.CacheClearAttention), LocalizeTextManager.GetText(TextType.Common.Yes), LocalizeTextManager.GetText(TextType.Common.No))
                .Where(val => val == 1)
                .Subscribe(_ =>
                {
                    // The cache is cleared before the result dialog is created, so the dialog
                    // reports work that has already finished.
                    ClearCache();

                    var resultDialog = PopupManager.Instance.CreateDefaultDialog();
                    resultDialog.Open(LocalizeTextManager.GetText(TextType.Title.CacheClearTitle), LocalizeTextManager.GetText(TextType.Title.CacheClearResult), LocalizeTextManager.GetText(TextType.Common.OK), true)
                        .Subscribe()
                        .AddTo(gameObject);
                }).AddTo(gameObject);
        }

        /// <summary>
        /// 通信、ダウンロードに失敗した時: ゲート、ログインからやり直す
        /// </summary>
        void Retry()
        {
            // Restarts from GameStart rather than from the failed step, so the whole chain after
            // it runs again.
            GameStart();
        }

        //=========================================================================
        //= 初回起動
        //=========================================================================

        /// <summary>
        /// 初回起動. The terms are agreed first; then the player picks はじめから (the tutorial)
        /// or はじめから for a reinstall (only the name, without the tutorial).
        /// </summary>
        void FirstStart()
        {
            var popupAnimator = PopupManager.Instance.CreateCustomDialog(titleAgreementPopupPrefab);
            var popup = (TitleAgreementPopup)popupAnimator.Popup;
            // The OnNext body is empty, so emitted values are not acted on. Only completion
            // matters: it destroys the popup object and then shows the start choices.
            popup.Initialize()
                .Open()
                .Subscribe(_ =>
                {
                    //同意
                },
                    () => {
                        //ポップアップクローズ
                        Destroy(popupAnimator.gameObject);
                        ShowFirstStartButtons();
                    }).AddTo(gameObject);
        }

        /// <summary>
        /// はじめからの選択 (どちらか1回)
        /// </summary>
        void ShowFirstStartButtons()
        {
            // Replaces the START button and logo with the two choice buttons. This is why Start
            // keeps both choice buttons hidden until now.
            startButton.gameObject.SetActive(false);
            startLogo.gameObject.SetActive(false);
            firstTimeButton.gameObject.SetActive(true);
            firstInheritanceButton.gameObject.SetActive(true);

            // Each button maps its clicks to a flag: true for firstTimeButton and false for
            // firstInheritanceButton. Merge joins them, and First takes the earliest click and
            // completes, so the other button can never start a second path.
            firstConfirmDispose = new[]
                {
                    firstTimeButton.OnClickAsObservable().Select(_ => true),
                    firstInheritanceButton.OnClickAsObservable().Select(_ => false)
                }
                .Merge()
                .First()
                .Subscribe(isTutorial =>
                {
                    // Both buttons are hidden before either path begins, so no further choice is
                    // visible while downloading.
                    firstTimeButton.gameObject.SetActive(false);
                    firstInheritanceButton.gameObject.SetActive(false);

                    if (isTutorial)
                    {
                        StartTutorial();
                    }
                    else
                    {
                        StartWithoutTutorial();
                    }
                }).AddTo(gameObject);
        }

        /// <summary>
        /// チュートリアルを始める: チュートリアルのデータを落として進行度を更新し、ストーリーへ
        /// </summary>
        void StartTutorial()
        {
            // The third argument to Download runs this action: it replays the title call, restarts
            // through Retry and plays the BGM again.
            System.Action callback = () =>
            {
                PlayTitleCall();
                Retry();
                PlayBGM();
            };
            DownloadManager.Instance.Download(DownloadType.Tuotorial, () =>
            {
                // The second argument runs CallTutorialUpdate(null) once the tutorial data
                // download finishes.
                CallTutorialUpdate(null);
            }, callback);
        }

        /// <summary>
        /// チュートリアルなしで始める: ゲーム用のデータ(First)を落とし、名前を決めてチュートリアルを終える
        /// </summary>
        void StartWithoutTutorial()
        {
            System.Action callback = () =>
            {
                PlayTitleCall();
                Retry();
                PlayBGM();
            };
            DownloadManager.Instance.Download(DownloadType.First, () =>
            {
                // Once the First data is downloaded, the menu sound is loaded with ResistName as
                // the action to run next.
                LoadMenuSound(ResistName);
            }, callback);
        }
    }
}

/*
 * Runs the title screen's startup flow. Init swaps the menu cue sheets for the preload sheets,
 * resets tutorial numbers and starts social sign-in. GameStart chains gate open, entry (only for
 * users not yet entered) and login. It keeps the returned policy data in policyData and passes the
 * tutorial progress to CheckTutorial. CheckTutorial picks a download type and a follow-up for each
 * progress value, and each path loads the menu sounds through LoadMenuSound before changing scene.
 * The transfer flow runs OpenTransferPlayPopup, then TransferGetUrl, then CreateTransferPlayPopup,
 * and CheckRetry turns warning-level network errors into a yes/no retry dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SceneManage.Scene;
using UniRx;
using DG.Tweening;
using CRI.Adx2;
using VELBEVEX.Network;
using UnityEngine.Networking;
using VELBEVEX.AssetBundle;
using Game.Require;
using ValdeNor.User;
using ValdeNor.Gacha;
using ValdeNor.Tutorial;
using ValdeNor.Story;
using ValdeNor.LocalizeText;
using ValdeNor.UI;
using ValdeNor.Download;
using System.IO;
using ValdeNor.Transfer;
using Firebase.Messaging;

namespace ValdeNor.Scene.Title
{
    public partial class Title : BaseScene
    {
        //= = = Inspectorで使用するUI変数 =======================================
        [SerializeField] Image backGroundImage = null;
        /// <summary>ゲーム開始ボタン</summary>
        [SerializeField] Button startButton = null;
        /// <summary>STARTロゴ</summary>
        [SerializeField] Image startLogo = null;
        /// <summary>キャッシュクリアボタン</summary>
        [SerializeField] Button cacheClearButton = null;
        /// <summary>
        /// Label of the cache clear button; Init fills it with localized text before anything else
        /// runs.
        /// </summary>
        [SerializeField] Text cacheClearText = null;
        /// <summary>はじめから</summary>
        [SerializeField] Button firstTimeButton = null;
        [SerializeField] Text firstTimeText = null;
        /// <summary>はじめから（アンインストール向け）</summary>
        [SerializeField] Button firstInheritanceButton = null;
        [SerializeField] Text firstInheritanceText = null;
        /// <summary>引き継ぎ</summary>
        [SerializeField] Button inheritanceButton = null;
        [SerializeField] Text inheritanceButtonTitle = null;
        /// <summary>規約同意ポップアップ</summary>
        [SerializeField] TitleAgreementPopup titleAgreementPopupPrefab = null;
        /// <summary>ユーザー名ポップアップのPrefab</summary>
        [SerializeField] ResistUserNamePopup resistUserNamePopupPref = null;
        /// <summary>ゲームバージョン情報</summary>
        [SerializeField] Text version = null;
        /// <summary>プレイヤーID前段部Text</summary>
        [SerializeField] Text playerIDLabel = null;
        /// <summary>プレイヤーID値Text</summary>
        [SerializeField] Text playerID = null;
        /// <summary>各種規約ボタン</summary>
        [SerializeField] Button policyButton = null;
        /// <summary>各種規約ポップアップのPrefab</summary>
        [SerializeField] VariousTermsPopup variousTermsPopupPrefab = null;
        /// <summary>各種規約ボタン表記テキスト</summary>
        [SerializeField] Text variousTermsButtonText = null;
        /// <summary>改定版規約ポップアップのPrefab</summary>
        [SerializeField] PolicyRevisionPopup policyRevisionPopupPrefab = null;
        /// <summary>運営会社情報テキスト</summary>
        [SerializeField] Text corporationInfo = null;
        /// <summary>運営会社情報ボタン</summary>
        [SerializeField] Button corporationInfoButton = null;

        /// <summary>会社情報リンク先URL</summary>
        private const string corporationInfoURL = "https://corporate.example/";

        //= = = 定数定義 ========================================================

        /// <summary>使用するプリロードサウンド</summary>
        static readonly string[] preLoadSoundSets =  {
            "BGM_PRELOAD",
            "VOICE_PRELOAD",
            "SE_PRELOAD"
        };

        /// <summary>使用するメニューサウンド</summary>
        static readonly string[] menuSoundSets =  {
            "BGM_MENU",
            "SE_MENU",
            "VOICE_MENU"
        };

        //= = = ★＿★＿★＿★＿★＿★＿★＿★＿★＿★＿★＿★＿★ =0=/

        //=========================================================================
        //= タイトルコール
        //=========================================================================
        /// <summary>再生中のサウンド情報</summary>
        PlayInfo titleCall = null;
        const string startSE = "SE_SYS_TITLE_START";
        /// <summary>
        /// Both numbers are zero-padded to three digits. For call ID 7 and version 1, PlayTitleCall
        /// builds "VO_TITILE_C007_001".
        /// </summary>
        const string titleCallFormat = "VO_TITILE_C{0:D3}_{1:D3}";


        IDisposable firstConfirmDispose = null;
        IDisposable transferDispose = null;

        /// <summary>ゲーム開始済みかどうか</summary>
        bool isStart = false;

        /// <summary>規約情報</summary>
        VELBEVEX.Network.UserLogin.ResponseBody.BasicData.PolicyInformationData policyData = null;

        /// <summary>引き継ぎ手続きポップアップのPrefab</summary>
        [SerializeField] TransferPlayPopup transferPlayPopupPref = null;

        //=========================================================================
        //= 初期化
        //=========================================================================

        /// <summary>初期化を行います。</summary>
        /// <remarks>コルーチンを張りこれを実行完了しないと 他の処理へは移行しないようにします</remarks>
        /// <param name="initEndEvent">初期化終了で呼ばれるEvent ※EventDelegateのリストを使用できなかったので個別で用意</param>
        public override void Init(System.Action initEndEvent = null)
        {
            // キャッシュ削除テキスト入力
            cacheClearText.text = LocalizeTextManager.GetText(TextType.Title.CacheClearTitle);

            //サウンドの初期化とBGMの再生
            SoundManager.UnloadCueSheet(menuSoundSets);
            //メニュー用保持する事になったので リソースに入ってない音はとってくる
            //その場で呼ぶとエラーがでるので次のフレームから呼ぶようにする 時間は気にしない
            // まずはデフォルトのプリロードを読み込むようにする　
            SoundManager.LoadCueSheet(preLoadSoundSets, (errorStatus) =>
            {
                if (errorStatus != SoundLoader.ErrorStatus.None)
                {
                    //エラー ※リソースをつくったつもりでロードされていない
                    return;
                }
            });

            //チュートリアル数値初期化
            TutorialManager.Instance.Reset();

            //ソーシャルプラットフォーム日附てい
            SocialPlatformManager.Instance.AutoSignIn();
        }

        //=========================================================================
        //= Private関数
        //=========================================================================

        /// <summary>タイトルコールを再生します</summary>
        void PlayTitleCall()
        {
            // Picks which title voice to play. The version part is fixed at 1, so only the call ID
            // varies.
            int nCallID = 0; //タイトルコールのリクエスト
            int nVersionID = 1; //現在はバージョン１のみ. キャラの追加と作り分けが必要になった場合は0(デフォルトで)
            string soundName = string.Empty;
            // Random.Range with int arguments excludes the upper bound, so entered users get IDs 1
            // to 15. A user who has not entered yet always gets 999, giving "VO_TITILE_C999_001".
            if (NetworkManager.IsEntry == true)
            {
                //通常用
                nCallID = UnityEngine.Random.Range(1, 16); //ランダムでIDを切り替える
            }
            else
            {
                //タイトル初回のパターン
                nCallID = 999;
            }
            soundName = string.Format(titleCallFormat, nCallID, nVersionID);
            // Keeps the playback info of the voice; OnDestroy drops this reference.
            titleCall = SoundUtility.PlayVoice(soundName);
        }

        /// <summary>
        /// ゲーム起動時１回だけ行う処理
        /// </summary>
        void GameStart()
        {
            // Retry is handed to each request as its retry handler. Each later step starts only
            // after the previous observable emits.
            User.User.GateOpen(Retry)
                .ContinueWith(_ =>
                {
                    // Entered users skip registration. ReturnUnit gives this branch the same Unit
                    // type as the AsUnitObservable branch below, so both branches can return from
                    // one lambda.
                    if (NetworkManager.IsEntry)
                    {
                        return Observable.ReturnUnit();
                    }
                    return User.User.UserEntry(Retry).AsUnitObservable();
                })
                .ContinueWith(_ => User.User.UserLogin(Retry))
                .Subscribe(_login =>
                {
                    //チュートリアルに行くかどうかのフラグを更新
                    UserMaster.UserSaveData.Start = _login.ResponseData.TutorialProgress != (int)TutorialProgressType.User_Create;
                    //セーブ
                    UserMaster.UserSaveData.Save();

                    // Stored before CheckTutorial runs because the Beginning branch and
                    // OpenPolicyRevisionPopup both read policyData. The Start flag saved above is
                    // true for every progress value except User_Create.
                    policyData = _login.ResponseData.PolicyInformation;

                    //チュートリアル確認
                    CheckTutorial(_login.ResponseData.TutorialProgress);
                });
        }

        /// <summary>
        /// 改定版規約ポップアップの生成と最初の画面へ遷移

        /// </summary>
        private void OpenPolicyRevisionPopup()
        {
            // Instantiates the popup from its prefab. The animator's Popup is cast to the concrete
            // type so it can be given the policy data.
            var popupAnimator = PopupManager.Instance.CreateCustomDialog(policyRevisionPopupPrefab);
            var popup = (PolicyRevisionPopup)popupAnimator.Popup;
            // Nothing happens on emission. All the work is in the completion handler, which
            // destroys the popup and then takes the same download path CheckTutorial uses when
            // there is no revision.
            popup.Initialize(policyData)
                .Open(false).Subscribe(_ =>
                {
                    //ポップアップオープン

                },
                    () => {
                        //ポップアップクローズ
                        Destroy(popupAnimator.gameObject);

                        // Passed as the third argument of Download. It holds the same title call,
                        // Retry and BGM trio that CheckTutorial builds.
                        System.Action callback = () =>
                        {
                            PlayTitleCall();
                            Retry();
                            PlayBGM();
                        };
                        //最初のデータを落としてGetUserInfoへ入ります
                        DownloadManager.Instance.Download(DownloadType.Default, () =>
                        {
                            // After the Default data is downloaded, the menu sounds load and
                            // GetUserInfo carries the user on to Home.
                            LoadMenuSound(GetUserInfo);
                        }, callback);
                    }).AddTo(gameObject);
        }


        /// <summary>
        /// 前提情報取得完了してこれからのチュートリアル進行を確認
        /// </summary>
        private void CheckTutorial(int tutorialProgress)
        {
            // Stores the progress on the shared TutorialManager. The warning log in the fallback
            // branch reads it back from there.
            TutorialManager.Instance.Progress = tutorialProgress;
            Debug.Log("<color=olive>TutorialProgress: " + tutorialProgress + "</color>");

            // Third argument of every Download call below. It plays the title call, runs Retry and
            // starts the BGM.
            System.Action callback = () =>
            {
                PlayTitleCall();
                Retry();
                PlayBGM();
            };
            //ゲーム開始前
            if (tutorialProgress == (int)TutorialProgressType.Beginning)
            {
                //何もチュートリアルが行われていない状態
                //改定版規約を判定
                if (policyData.PolicyRevision != null && !string.IsNullOrEmpty(policyData.PolicyRevision.Title))
                {
                    //改定版規約ポップアップを生成する
                    OpenPolicyRevisionPopup();
                }
                else
                {
                    // ゲーム用のデータ(Default)だけはじめにダウンロードして、それが終わってから PlayBGMとGetUserInfo　に行きます
                    DownloadManager.Instance.Download(DownloadType.Default, () =>
                    {
                        // Beginning with no revised policy (a null PolicyRevision or an empty
                        // title) skips the popup and goes straight to the Default download.
                        LoadMenuSound(GetUserInfo);
                    }, callback);
                }
            }
            //最初にダウンロードしたもの
            else if (tutorialProgress == (int)TutorialProgressType.User_Create)
            {
                // User_Create starts no download here; control passes to FirstStart.
                FirstStart();
            }
            //チュートリアルダウンロード中
            else if (tutorialProgress >= (int)TutorialProgressType.FirstLobby && tutorialProgress <= (int)TutorialProgressType.TutorialMission)
            {
                // The range is inclusive and depends on the numeric order of the progress values.
                // Every value from FirstLobby to TutorialMission resumes the tutorial story after
                // the tutorial download.
                DownloadManager.Instance.Download(DownloadType.Tuotorial, () =>
                {
                    LoadMenuSound(GoToTutorialStory);
                }, callback);
            }
            //ガチャ画面へ遷移
            else if (tutorialProgress == (int)TutorialProgressType.TutorialGacha)
            {
                // Resumes at the tutorial gacha by opening Menu with the Gacha sub scene.
                DownloadManager.Instance.Download(DownloadType.Tuotorial, () =>
                {
                    LoadMenuSound(GoToTutorialGacha);
                }, callback);
            }
            //ガチャ待機から再開
            else if (tutorialProgress == (int)TutorialProgressType.TutorialGashaWait
                || (tutorialProgress == (int)TutorialProgressType.TutorialGacha2 && AssetBundleConfig.LoadType != LoadType.ResourcesLoad && !TutorialSaveData.Load().IsDownloadStarted))
            {
                // This branch is tested before the plain TutorialGacha2 branch, so the order
                // matters. TutorialGacha2 lands here only when bundles are not loaded from
                // Resources and the saved data says the download has not started. For example,
                // TutorialGacha2 under ResourcesLoad falls through to the First download branch
                // below.
                DownloadManager.Instance.Download(DownloadType.Tuotorial, () =>
                {
                    LoadMenuSound(() =>
                    {
                        // Reads the save data again inside the callback, so the gacha result shown
                        // is whatever is saved when the download and sound load finish.
                        var data = TutorialSaveData.Load();
                        SingletonMonoBehaviour<GachaManager>.Instance.TutorialGachaResult(data.GachaData);
                    });
                }, callback);
            }
            //ガチャ結果から再開
            else if (tutorialProgress == (int)TutorialProgressType.TutorialGacha2)
            {
                // Downloads the First data set and then ends the tutorial on the server. "_" is
                // passed as the argument that ResistName fills with the entered user name.
                DownloadManager.Instance.Download(DownloadType.First, () =>
                {
                    User.User.TutorialEnd("_")
                        .Subscribe(_data =>
                        {
                            // Local tutorial state is closed only after the server accepts
                            // TutorialEnd, and only then does the flow go on to user info and
                            // Home.
                            TutorialManager.Instance.TerminateTutorial();

                            User.User.IsTutorialEnd = true;

                            LoadMenuSound(GetUserInfo);
                        }).AddTo(gameObject);
                }, callback);
            }
            else
            {
                // Any progress value not matched above is logged as a warning and handled like
                // User_Create through FirstStart.
                Debug.LogWarning("GameStart: TutorialProgress = " + TutorialManager.Instance.Progress);
                FirstStart();
            }
        }

        /// <summary>
        /// メニューで使用するサウンドをロードします。
        /// </summary>
        /// <param name="finished">ロードが終了した時に呼ばれます。</param>
        void LoadMenuSound(Action finished)
        {
            // On failure a confirm dialog opens, and confirming calls LoadMenuSound again with the
            // same callback. This repeats until a load succeeds, with one dialog per failure.
            SoundManager.LoadCueSheet(menuSoundSets, (errorStatus) => {
                if(errorStatus != SoundLoader.ErrorStatus.None)
                {
                    var dialog = PopupManager.Instance.CreateDefaultDialog();
                    dialog.Open(string.Empty, LocalizeTextManager.GetText(TextType.SystemError.FailedBind), LocalizeTextManager.GetText(TextType.Common.Confirm), true)
                        .Subscribe(_ =>
                        {
                            LoadMenuSound(finished);
                        });
                }
                else
                {
                    // The preload set is unloaded only after the menu set loads, so the preload
                    // sounds stay loaded while a failed load is retried.
                    SoundManager.UnloadCueSheet(preLoadSoundSets);

                    // finished may be null, in which case loading the sounds is the only effect.
                    finished?.Invoke();
                }
            });
        }

        /// <summary>
        /// チュートリアルストーリーに移動する。
        /// </summary>
        void GoToTutorialStory()
        {
            // Resume mode with Title as the return scene. The story starts at index 0 of the fixed
            // scenario "tu001_001".
            StorySceneData sceneData = new StorySceneData(StorySceneData.SelectMode.Resume, Scenes.Title);
            sceneData.ResumeIndex = 0;
            sceneData.ScenarioId = "tu001_001";
            // No sub scenes are passed; the scene data carries the resume information.
            ChangeScene(Scenes.Story, null, sceneData);
        }

        /// <summary>
        /// チュートリアルガチャに移動する。
        /// </summary>
        void GoToTutorialGacha()
        {
            // Opens Menu with Gacha as its sub scene. TransitHome uses the same call with Home.
            ChangeScene(Scenes.Menu, new Scenes[] { Scenes.Gacha });
        }

        /// <summary>
        /// チュートリアル進行度ダウンロード完了
        /// </summary>
        void CallTutorialUpdate(Action onFinish)
        {
            // TutorialUpdateProgressAPIを叩く UniRxにしました
            new VELBEVEX.Network.TutorialUpdateProgress((int)TutorialProgressType.FirstLobby)
                .OnRequestAsObservable()
                .Subscribe(_ =>
                {
                    //ダウンロード終了
                    TutorialManager.Instance.Progress = (int)TutorialProgressType.FirstLobby;

                    // Sets the Start flag directly because progress is now FirstLobby. This
                    // matches the rule in GameStart that Start is true for every value but
                    // User_Create.
                    UserMaster.UserSaveData.Start = true;
                    UserMaster.UserSaveData.Save();

                    // The story is entered only after the server accepts the progress update and
                    // the menu sounds load.
                    LoadMenuSound(GoToTutorialStory);
                },
                ex =>
                {
                    // On Yes, the whole call is repeated with the same onFinish. On No, onFinish
                    // runs and the login flow restarts from GameStart. CheckRetry ignores errors
                    // that are not warning-level network errors, so neither callback runs for
                    // those.
                    CheckRetry(ex, () => { CallTutorialUpdate(onFinish); }, () => { onFinish?.Invoke(); GameStart(); });
                },
                () => { onFinish?.Invoke(); }).AddTo(gameObject);
        }

        /// <summary>
        /// ユーザー情報の取得
        /// </summary>
        void GetUserInfo()
        {
            // Fetches user info, then the cached resources, and changes to Home only after both
            // have emitted.
            User.User.UserInfo(Retry)
                .ContinueWith(_ =>
                {
                    return User.User.LoadAsObservableCachedResources();
                })
                .Subscribe(_data =>
                {
                    TransitHome();
                },
                ex =>
                {
                    
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// ユーザー名ポップアップ生成
        /// </summary>
        void ResistName()
        {
            //ゲーム再開の人だけに意味が生まれる・・・
            var popupAnimator = PopupManager.Instance.CreateCustomDialog(resistUserNamePopupPref);
            // The cast relies on the prefab's popup being a ResistUserNamePopup.
            ResistUserNamePopup popup = (ResistUserNamePopup)popupAnimator.Popup;
            // Open emits the entered name, which is sent straight to TutorialEnd. GetUserInfo then
            // moves the user to Home.
            popup.Initialize(false)
                .Open()
                .ContinueWith(_userName => { return User.User.TutorialEnd(_userName); })
                .Subscribe(_ =>
                {
                    GetUserInfo();
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// 引継ぎ手続き画面を開く。
        /// </summary>
        void OpenTransferPlayPopup(Action finished = null)
        {
            // Here GateOpen gets no retry handler. Its errors go through CheckRetry, which either
            // reopens this flow or just calls finished.
            User.User.GateOpen()
                .Subscribe(_ =>
                {
                    // The transfer URL is requested only after the gate has opened.
                    TransferGetUrl(finished);
                },
                ex =>
                {
                    // Yes retries with the same finished callback, and No calls finished alone.
                    CheckRetry(ex, () => { OpenTransferPlayPopup(finished); }, () => { finished?.Invoke(); });
                },
                () => {

                }).AddTo(gameObject);
        }

        /// <summary>
        /// 各種規約を開く
        /// </summary>
        private void OpenVariousTermsPopup()
        {
            // Each call creates a new popup from the prefab. The completion handler destroys it
            // when it closes.
            var popupAnimator = PopupManager.Instance.CreateCustomDialog(variousTermsPopupPrefab);
            var popup = (VariousTermsPopup)popupAnimator.Popup;
            popup.Initialize()
                .Open()
                .Subscribe(__ =>
                {
                    //ポップアップクローズ
                },
                    () => {
                        //ポップアップクローズ
                        Destroy(popupAnimator.gameObject);
                    }).AddTo(gameObject);
        }

        /// <summary>
        /// 引き継ぎ二段階認証urlを取得する。
        /// </summary>
        void TransferGetUrl(System.Action finished)
        {
            // Despite its name, gateOpen holds a UserTransferGetUrl request.
            UserTransferGetUrl gateOpen = new UserTransferGetUrl();
            gateOpen.OnRequestAsObservable()
                .Subscribe(_data =>
                {
                    // The URL from the response is handed to the transfer popup unchanged.
                    var url = _data.ResponseData.GarvetraIdUrl;
                    CreateTransferPlayPopup(url, finished);
                }).AddTo(gameObject);
        }

        /// <summary>
        /// 引き継ぎ手続きポップアップを生成する。
        /// </summary>
        void CreateTransferPlayPopup(string url, System.Action finished)
        {
            // Uses an as-cast, so the prefab's popup must be a TransferPlayPopup for the next line
            // to work.
            var popupAnimator = PopupManager.Instance.CreateCustomDialog(transferPlayPopupPref);
            var popup = popupAnimator.Popup as TransferPlayPopup;
            popup.SetGarvetraIDUrl(url);
            popup.Open()
                .Subscribe(__ =>
                {
                    //ポップアップクローズ
                },
                    () => {
                        //ポップアップクローズ
                        if (popupAnimator != null)
                        {
                            // Clearing the local after the destroy means it runs at most once even
                            // if this handler runs again.
                            Destroy(popupAnimator.gameObject);
                            popupAnimator = null;
                        }

                        // finished runs after the popup is gone, whether or not there was an
                        // animator to destroy.
                        finished?.Invoke();
                    }).AddTo(gameObject);
        }

        void TransitHome()
        {
            ChangeScene(Scenes.Menu, new Scenes[] { Scenes.Home });
        }

        /// <summary>
        /// キャッシュをクリア.
        /// キャッシュクリアのタイミングによっては一部がクリアされないケースあり、呼び出し場所は注意が必要.
        /// </summary>
        void ClearCache()
        {
            // Passing true unloads every bundle together with the objects loaded from it. Anything
            // still using those assets loses them.
            AssetBundle.UnloadAllAssetBundles(true);
            // Caching.ClearCache returns false while cached bundles are in use, so the bundles are
            // unloaded first. This loop spins until the clear succeeds and blocks the frame until
            // then.
            while (!Caching.ClearCache()) { }
            // Resets the loader's record of bundle usage so it does not refer to bundles that were
            // just unloaded.
            AssetLoader.Release();    //assetbundleの使用情報もリフレッシュ

            //movieはclearCacheの対象外なので別でクリア
            string dir = string.Format("{0}/{1}", Application.persistentDataPath, "movie");
            if (Directory.Exists(dir))
            {
                // Recursive delete removes the movie folder under persistentDataPath with all its
                // contents.
                Directory.Delete(dir, true);
            }
        }

        private void OnDestroy()
        {
            // Drops the title call reference when the scene object is destroyed.
            titleCall = null;
        }

        /// <summary>
        /// サーバーエラー時のサブルーチン
        /// </summary>
        /// <param name="ex">受け取った例外</param>
        /// <param name="onRetry">リトライする場合</param>
        /// <param name="onEnd">リトライしない場合</param>
        void CheckRetry(Exception ex, System.Action onRetry, System.Action onEnd)
        {
            // Only a NetworkException at Warning level opens the dialog. Any other exception runs
            // neither onRetry nor onEnd, so the caller's flow stops there.
            if (ex is NetworkException && (ex as NetworkException).ErrorLevel == ErrorLevel.Warning)
            {
                //通信エラー警告はここでしか発生しないので、直接文言を持つ。
                var dialog = PopupManager.Instance.CreateDefaultDialog();
                // The yes/no dialog uses the localized retry message with localized Yes and No
                // labels.
                dialog.OpenYesNo(string.Empty, LocalizeTextManager.GetText(TextType.NetworkError.Retry), LocalizeTextManager.GetText(TextType.Common.Yes), LocalizeTextManager.GetText(TextType.Common.No))
                    .Subscribe(val =>
                    {
                        // 1 is the Yes answer. Any other value runs onEnd.
                        if (val == 1)
                        {
                            //Yesの場合：呼び出し元で設定した「リトライしたときの処理」を実行
                            onRetry();
                        }
                        else
                        {
                            //Noの場合：呼び出し元で設定した「リトライしない時の処理」を実行
                            onEnd();
                        }
                    }).AddTo(gameObject);
            }
        }
    }
}

using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Game.Require;
using UniRx;
using UniRx.Triggers;
using VELBEVEX;
using VELBEVEX.AssetBundle;
using CRI.Adx2;
using UnityEngine.Networking;
using ValdeNor.UI;

///  ダウンロード管理クラス
namespace ValdeNor.Download
{
    public class DownloadManager : DontDestroy<DownloadManager>
    {
        #region SerializeField
        ///  ダウンロードUIを参照
        [SerializeField]
        private DownloadUI downloadUI;
        #endregion

        #region private変数
        private Action onCompleted;
        private Action onCanceled;
        ///  進捗度で上げたサイズ
        private long progressSize;
        ///  現在ダウンロードしたサイズ
        private long currentDownloadSize;
        ///  全部ダウンロードしたサイズ
        private long allDownloadSize;
        ///  アセットバンドルカウント (ファイル数)
        private int allCount;
        ///  現在アセットバンドルカウント (ファイル数)
        private int currentCount;
        ///  エラーからリトライのカウント
        private int retryCount;
        ///  起動中アセットバンドルのサイズを読む情報シートの名
        ///  Default = 普通ゲームボタン、Tuotorial = チュートリアルゲームボタン、First = OPビデオ進行初回
        private DownloadType downloadType;
        ///  ダウンロード監視していたインスタンス
        private IDisposable disposeWaitDownload;
        ///  ダウンロードが続いているか
        private bool isDownloading;
        ///  エラー処理、処理再試行中の待機中か
        private bool isRetryWaiting;

        /// チュートリアルのＢＧＭ名
        private string bgmLabel = "BGM_MENU_LOAD";
        #endregion

        ///  アセットバンドル情報の一覧
        private readonly string assetURLFormat = "{0}size/{1}/{2}";
        private readonly string allAssetText = "asset_list";
        private readonly string tutorialText = "tutorial_list";
        ///  ムービー情報の一覧
        private readonly string movieURLFormat = "{0}size/{1}";
        private readonly string movieText = "movie_size.txt";
        private readonly string[] tutorialSoundName = new string[]
        {
            "BGM_MENU",
            "SE_MENU",
            "VOICE_MENU",
            "VOICE_TU001_001",
            "BGM_ADV",
            "SE_ADV",
            "SE_ADV_ENV",
            "BGM_DANCE_007",
            "SE_DANCE",
            "VOICE_DANCE",
            "VOICE_PART"
        };

        ///  アセットバンドルの情報格納
        private Dictionary<string, AssetSizeData> assetSizeDict = new Dictionary<string, AssetSizeData>();
        ///  ムービーの情報格納
        private Dictionary<string, AssetSizeData> movieSizeDict = new Dictionary<string, AssetSizeData>();
        ///  APセルのダウンロードリスト格納
        private List<string> soundList = new List<string>();

        #region get/set
        ///  ダウンロード続いているか
        public bool IsDownloading { get { return isDownloading; } }
        #endregion

        #region 初期化
        ///  生成後の初期化: ダウンロード前にアセットバンドルのマニフェストを読み込んでおく
        ///  (ダウンロード済みの判定とハッシュ取得にマニフェストが要る)
        public override void Init()
        {
            base.Init();
            if (AssetBundleConfig.LoadType != LoadType.ResourcesLoad)
            {
                AssetLoader.Initialize(() => { }, ex => UnityEngine.Debug.LogWarning("AssetBundleManifest: " + ex.Message));
            }
        }

        ///  ダウンロード初期化
        private void InitDownload()
        {
            // 各変数初期化
            progressSize = 0;
            currentDownloadSize = 0;
            allDownloadSize = 0;
            allCount = 0;
            currentCount = 0;
            retryCount = 0;

            isDownloading = false;
            isRetryWaiting = false;

            assetSizeDict.Clear();
            movieSizeDict.Clear();
            soundList.Clear();

            onCompleted = null;
            onCanceled = null;
        }
        #endregion

        #region ダウンロード本体
        ///  ダウンロード
        public void Download(DownloadType dlType, Action onCompleted, Action onCanceled = null)
        {
            InitDownload();
            Init(); // Clear Cache and a cancel release the manifest: load it again
            downloadType = dlType;
            this.onCompleted = onCompleted;
            this.onCanceled = onCanceled;

            if (AssetBundleConfig.LoadType == LoadType.ResourcesLoad)
            {
                if (dlType == DownloadType.First)
                {
                    string moviePath = AssetPath.OPMovie();

                    downloadUI.Show();
                    SceneManage.SceneLoader.Instance.LatestCreateSceneController.StopBGM();

                    downloadUI.ShowMovie(moviePath, () =>
                    {
                        Observable.Timer(TimeSpan.FromSeconds(5))
                            .Subscribe(_ =>
                            {
                                downloadUI.ShowNextButton();
                            });

                        downloadUI.NextButtonOnClick()
                                  .Take(1)
                                  .Subscribe(_ =>
                                  {
                                      downloadUI.StopMovie();
                                      SceneManage.SceneLoader.Instance.LatestCreateSceneController.StopBGM();
                                      Screen.sleepTimeout = SleepTimeout.SystemSetting;
                                      
                                      onCompleted();
                                  }).AddTo(this);
                    }, DownloadCancel);
                }
                else
                {
                    onCompleted.Invoke();
                }
                return;
            }

            SoundManager.InitDownload((status) =>
            {
                if(SoundManager.IsReady)
                {
                    LoadingProgress.Instance.SetActiveLoadingProgress(true);
                    

                    GetAssetSize(() => {

                        StartCoroutine(DownloadAssetBundle(() => {

                            LoadingProgress.Instance.SetActiveLoadingProgress(false);
                            if (allDownloadSize == 0)
                            {
                                this.onCompleted();
                                return;
                            }
                            float allMB = allDownloadSize / (1024f * 1024f);
                            PopupDialog popup = PopupManager.Instance.CreateDefaultDialog();
                            popup.OpenYes(
                                LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Download.DownloadSizeTitle),
                                string.Format(
                                    LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Download.DownloadSizePopup),
                                    allMB
                                ),
                                LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.OK)
                            )
                            .Subscribe(val =>
                            {
                                // 閉じるボタン (3 = CANCEL) はダウンロードせずにキャンセル
                                if (val == 3)
                                {
                                    DownloadCancel();
                                    return;
                                }
                                StartDownloadType();
                            })
                            .AddTo(this);
                        }));

                    });
                }
            });
        }
        ///  容量計算
        private IEnumerator DownloadAssetBundle(Action completed)
        {
            if (movieSizeDict != null && movieSizeDict.Count > 0)
            {
                string persistentDataPath = Application.persistentDataPath;

                foreach (var movie in movieSizeDict)
                {
                    string localPath = string.Format("{0}/{1}{2}", persistentDataPath, "movie/", movie.Key);
                    if(File.Exists(localPath))
                    {
                        continue;
                    }

                    this.allDownloadSize += movie.Value.Size;
                    this.movieSizeDict[movie.Key].IsDownload = true;
                    this.allCount++;
                }
            }

            // アセットバンドルの容量と何件のアセットバンドルがあるかの計算
            if (assetSizeDict != null && assetSizeDict.Count > 0)
            {
                // フレーム処理数カウンター
                var count = 0;
                // 1フレームの最大処理数
                var flameMaxCount = 50;

                foreach (var asset in assetSizeDict)
                {
                    if (!AssetLoader.IsAlreadyDownloaded(asset.Key))
                    {
                        this.allDownloadSize += asset.Value.Size;
                        this.assetSizeDict[asset.Key].IsDownload = true;
                        this.allCount++;
                    }
                    count++;

                    if (count > flameMaxCount)
                    {
                        count = 0;
                        yield return null;
                    }
                }
            }

            // サウンドの容量と何件のサウンドがあるかの計算
            if (soundList != null && soundList.Count > 0)
            {
                allDownloadSize += SoundManager.GetDownloadSize(soundList.ToArray());
                allCount += soundList.Count;
            }

            completed();
        }

        ///  識別番号で処理を起動
        private void StartDownloadType()
        {
            downloadUI.Show();
            LoadingProgress.Instance.SetActiveLoadingProgress(true);

            LoadBGM(() => {
                switch (downloadType)
                {
                    case DownloadType.Default:
                        downloadUI.ShowNews()
                        .Subscribe(data =>
                        {
                            this.StartDownload();
                        }, error =>
                        {
                            ExNetworkError(error);
                        }).AddTo(this);
                        break;
                    case DownloadType.Tuotorial:
                        downloadUI.ShowProfile();
                        IDisposable disp = Disposable.Empty;
                        disp = this.UpdateAsObservable()
                            .SkipWhile(_ => AssetLoader.IsLoading)
                            .Take(1)
                            .Subscribe(_ => {
                                this.StartDownload();
                        }, ()=> {
                            disp.Dispose();
                        }).AddTo(this);
                        break;
                    case DownloadType.First:
                        {
                            string moviePath = AssetPath.OPMovie();
                            foreach (var movie in movieSizeDict)
                            {
                                if (movie.Key.IndexOf(moviePath) >= 0)
                                {
                                    moviePath = movie.Key;
                                    break;
                                }
                            }
                            downloadUI.ShowMovie(moviePath, () =>
                            {
                                this.StartDownload();
                            }, DownloadCancel);
                        }
                        break;
                }
            });
        }

        ///  ダウンロード開始、監視
        private void StartDownload()
        {
            isDownloading = true;

            LoadingProgress.Instance.SetActiveLoadingProgress(false);
            downloadUI.ShowProgress();

            // スリープ無効
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            StartCoroutine(DownloadAssetsInParallel(3));
            WaitDownload();
        }

        ///  アセットバンドルのダウンロード (ダウンロード予約を全部完了してから は次の予約とやってるので一個ずつダウンロードです)
        private void DownloadAsset()
        {
            string assetName = null;

            foreach (var asset in this.assetSizeDict)
            {
                if (asset.Value.IsDownload)
                {
                    assetName = asset.Key;
                    break;
                }
            }

            if (string.IsNullOrEmpty(assetName))
            {
                DownloadSound();
                return;
            }

            var size = assetSizeDict[assetName].Size;

            AssetLoader.DownloadAsObservable(assetName, (ex, retry, clitical, ignore) =>
            {
                DownLoadErrorEvent(ex, () =>
                {
                    ignore();
                    DownloadAsset();
                }, () =>
                {
                    ignore();
                });
            })
                        .Subscribe(progress =>
                        {
                            this.progressSize = (long)(progress * size);
                        },
                        () =>
                        {
                            this.progressSize = 0;

                            if (!isRetryWaiting && IsDownloading)
                            {
                                UnityEngine.Debug.LogFormat("{2}  サイズ : {0}   現在 : {1}", size, currentDownloadSize, assetName);
                                this.currentDownloadSize += size;
                                this.assetSizeDict[assetName].IsDownload = false;
                                this.currentCount++;
                                DownloadAsset();
                            }
                        })
                        .AddTo(this);
        }

        ///  指定した数だけ並列でアセットのダウンロードを行う
        private IEnumerator DownloadAssetsInParallel(int parallelCount)
        {
            var queue = new Queue<KeyValuePair<string, AssetSizeData>>(assetSizeDict.Where(x => x.Value.IsDownload).Select(x => x));

            /* ダウンロード中のアセット名と容量格納dictionary */
            var progressSizes = new Dictionary<string, long>();
            var errTypes = new Queue<ErrorType>();
            bool continueDownload = true;
            int downloadCount = 0;

            var disposable = this.LateUpdateAsObservable()
                .Subscribe(_ =>
                {
                    this.progressSize = progressSizes.Sum(x => x.Value);
                })
                .AddTo(this);

            var sw = new Stopwatch();
            sw.Start();

            Action<KeyValuePair<string, AssetSizeData>> downloadAsync = (pair) =>
            {

                string assetName = pair.Key;
                long assetSize = pair.Value.Size;

                downloadCount++;
                progressSizes.Add(assetName, 0);

                Observable.FromCoroutine<ErrorType>(observer => DownloadAsset(observer, assetName, progress =>
                    {
                        progressSizes[assetName] = (long)(assetSize * progress);
                    }))
                    .Subscribe(errType =>
                    {
                        if (errType == ErrorType.None)
                        {
                            this.currentCount++;
                            this.currentDownloadSize += assetSize;
                        }
                        else
                        {
                            // ダウンロードに失敗
                            // リトライするので、失敗したアセットはキューに戻し、エラータイプをエラーキューに登録
                            errTypes.Enqueue(errType);
                            queue.Enqueue(pair);
                        }

                        progressSizes.Remove(assetName);
                        downloadCount--;
                    })
                    .AddTo(this);
            };


            while (queue.Count > 0 && continueDownload)
            {
                // 指定した数だけ並列でアセットのダウンロードを行う
                // ダウンロードキューが空=ダウンロード終了 or ダウンロードエラーが発生したら、全ての通信が終了するまで待つ。

                var item = queue.Dequeue();

                downloadAsync(item);


                var limit = (queue.Count == 0 || errTypes.Count > 0) ? 0 : parallelCount - 1;
                while (downloadCount > limit)
                {
                    yield return null;
                }

                while (errTypes.Count > 0 && continueDownload)
                {
                    var errType = errTypes.Dequeue();

                    if(errType == ErrorType.Timeout)
                    {
                        yield return new WaitForSeconds(0.1f);
                        continue;
                    }

                    var wait = true;

                    DownLoadErrorEvent(new AssetBundleException(errType), () =>
                    {
                        wait = false;
                    }, () =>
                    {
                        continueDownload = false;
                        wait = false;
                    });

                    while (wait)
                    {
                        yield return null;
                    }
                }
            }

            // 進捗度で上げたサイズをリセット (進捗度とダウンロードサイズが混ぜないように)
            this.progressSize = 0;
            disposable.Dispose();

            UnityEngine.Debug.Log("並列ダウンロード完了 = " + sw.Elapsed);

            if (IsDownloading)
            {
                DownloadSound();
            }
        }

        ///  アセットバンドルのダウンロード (並列用)
        private IEnumerator DownloadAsset(IObserver<ErrorType> observer, string assetName, Action<float> onProgress)
        {
            var errType = ErrorType.None;

            // プログレスバーの値格納
            float progress = 0;

            // 0秒だった時間を格納
            float stopTime = 0;

            // アセットバンドルタイムアウトの秒数
            float timeoutSeconds = AssetBundleConfig.TimeOutSeconds;

            // アセットバンドルが格納されている場所とハッシュ値
            using (UnityEngine.Networking.UnityWebRequest webRequest = CreateWebRequest(assetName))
            {
                UnityEngine.Networking.UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();

                while (!operation.isDone)
                {
                    onProgress(operation.progress);

                    // プログレスバーの値が変わってるかをチェック
                    if (progress == operation.progress)
                    {
                        stopTime += Time.deltaTime;

                        //起動中アセットバンドル経過時間がタイムアウトの秒数を越えるとWebRequestリセット
                        if (stopTime > timeoutSeconds)
                        {
                            webRequest.Abort();
                            errType = ErrorType.Timeout;
                            break;
                        }
                    }
                    else
                    {
                        progress = operation.progress;
                        stopTime = 0;
                    }

                    yield return null;
                }

                if(errType != ErrorType.Timeout)
                {
                    // エラーの場合処理
                    if (webRequest.isNetworkError || webRequest.isHttpError)
                    {
                        // NotFound = 404error, Timeout = Requesttimeout Ohter errorは全部NotConnected
                        if (webRequest.responseCode == 404)
                        {
                            errType = ErrorType.NotFound;
                        }
                        // Timeout
                        else if(webRequest.error == "Request timeout")
                        {
                            errType = ErrorType.Timeout;
                        }
                        else
                        {
                            errType = ErrorType.NotConnected;
                        }
                    }
                    else
                    {
                        var assetBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
                        assetBundle.Unload(true);
                        onProgress(1.0f);
                    }
                }

                if (errType != ErrorType.None)
                {
                    UnityEngine.Debug.LogWarningFormat(
                    "{0}\nerror={1}\nresponseCode={2}\nerrType={3}\nprogress={4}, isDone={5}",
                    webRequest.uri, webRequest.error, webRequest.responseCode, errType, progress, webRequest.isDone);
                }
            }

            observer.OnNext(errType);
            observer.OnCompleted();
        }

        private UnityWebRequest CreateWebRequest(string assetName)
        {
            var url = string.Format("{0}?t={1}", AssetBundleUtil.PlatformBaseUrl.UrlCombine(assetName), DateTime.Now.ToString("yyyyMMddHHmmss"));
            Hash128 hash = AssetLoader.GetAssetBundleHash(assetName);
            UnityWebRequest webRequest = UnityWebRequestAssetBundle.GetAssetBundle(url, hash, 0);

            return webRequest;
        }
        ///  サウンドのダウンロード (アセットバンドルのダウンロードとほぼ同じ)
        private void DownloadSound()
        {
            UnityEngine.Debug.Log("DownloadSound");

            string sheetName = null;

            if (soundList != null && soundList.Count > 0)
            {
                sheetName = soundList.FirstOrDefault();
            }

            if (string.IsNullOrEmpty(sheetName))
            {
                this.DownloadMovie();
                return;
            }

            var size = SoundManager.GetDownloadSize(new string[] { sheetName });
            IDisposable disp = Disposable.Empty;

            SoundManager.Download(new string[] { sheetName }, (status) =>
            {
                disp.Dispose();

                if (status == SoundDownloader.ErrorStatus.Download)
                {
                    DownLoadErrorEvent(new AssetBundleException(ErrorType.Timeout), () => {
                        DownloadSound();
                    });
                }
                else
                {
                    this.progressSize = 0;
                    if (!this.isRetryWaiting && this.isDownloading)
                    {
                        UnityEngine.Debug.LogFormat("{2}  サイズ : {0}   現在 : {1}", size, currentDownloadSize, sheetName);
                        this.currentDownloadSize += size;
                        this.currentCount++;
                        this.soundList.Remove(sheetName);
                        DownloadSound();
                    }
                }
            });

            // isDownloadingのtrue falseでダウンロード完了を監視
            disp = this.UpdateAsObservable()
                .TakeWhile(_ => SoundManager.IsDownloading)
                .Select(_ => SoundManager.DownloadingProgress)
                .Subscribe(progress =>
                {
                    this.progressSize = (long)(progress * size);
                })
                .AddTo(this);

        }
        private void DownloadMovie()
        {
            string moviePath = null;
            foreach(var movie in movieSizeDict)
            {
                if(movie.Value.IsDownload)
                {
                    moviePath = movie.Key;
                    break;
                }
            }

            if (string.IsNullOrEmpty(moviePath))
            {
                return;
            }

            var size = movieSizeDict[moviePath].Size;

            string url = AssetBundleUtil.ResourceServerAddress + "movie/" + moviePath;
            string localPath = string.Format("{0}/{1}{2}", Application.persistentDataPath, "movie/", moviePath);
            if (File.Exists(localPath))
            {
                this.progressSize = 0;
                if (!this.isRetryWaiting && this.isDownloading)
                {
                    UnityEngine.Debug.LogFormat("{2}  サイズ : {0}   現在 : {1}", size, currentDownloadSize, moviePath);
                    this.currentDownloadSize += size;
                    this.movieSizeDict[moviePath].IsDownload = false;
                    this.currentCount++;
                    DownloadMovie();
                    return;
                }
            }
            else
            {
                string dir = Path.GetDirectoryName(localPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                else
                {
                    //ファイル削除　ファイルの更新で古いファイルが残らないようにする用
                    string delName = Path.GetFileName(moviePath);
                    var delIndex = delName.LastIndexOf('_');
                    var delTxt = delName.Substring(0, delIndex);
                    DirectoryInfo info = new DirectoryInfo(dir);
                    foreach (var file in info.GetFiles())
                    {
                        string name = Path.GetFileName(file.FullName);
                        var index = name.LastIndexOf('_');
                        var txt = name.Substring(0, index);
                        if (delTxt == txt)
                        {
                            File.Delete(file.FullName);
                        }
                    }
                }
            }


            var request = UnityWebRequest.Get(url);
            request.disposeDownloadHandlerOnDispose = true;
            request.SendWebRequest();
            
            // プログレスバーの値格納
            float stopTime = 0;
            float progress = 0;

            this.FixedUpdateAsObservable()
            .Do(_ =>
            {
                if (progress == request.downloadProgress)
                {
                    stopTime += Time.deltaTime;
                }
                else
                {
                    progress = request.downloadProgress;
                    stopTime = 0;
                }
            })
            .TakeWhile(_ =>
            {
                return !(request.isDone && request.downloadHandler.isDone) && stopTime < AssetBundleConfig.TimeOutSeconds;
            })
            .Subscribe((p) => {
                progress = request.downloadProgress;
                this.progressSize = (long)(progress * size);
            }, () =>
            {
                if (request.isDone)
                {
                    if(!request.isNetworkError && !request.isHttpError)
                    {
                        using (var fs = File.Create(localPath))
                        using (var bw = new BinaryWriter(fs))
                        {
                            bw.Write(request.downloadHandler.data);
                        }
                        this.progressSize = 0;
                        if (!this.isRetryWaiting && this.isDownloading)
                        {
                            UnityEngine.Debug.LogFormat("{2}  サイズ : {0}   現在 : {1}", size, currentDownloadSize, moviePath);
                            this.currentDownloadSize += size;
                            this.movieSizeDict[moviePath].IsDownload = false;
                            this.currentCount++;
                            request.Dispose();
                            request = null;

                            DownloadMovie();
                            return;
                        }
                    }
                    else
                    {
                        if(Application.internetReachability == NetworkReachability.NotReachable)
                        {
                            DownLoadErrorEvent(new AssetBundleException(ErrorType.NotConnected), () =>
                            {
                                DownloadMovie();
                            });
                        }
                        else
                        {
                            DownLoadErrorEvent(new AssetBundleException(ErrorType.NotFound), () =>
                            {
                                DownloadMovie();
                            });
                        }
                    }
                }
                else
                {
                    DownLoadErrorEvent(new AssetBundleException(ErrorType.Timeout), () =>
                    {
                        DownloadMovie();
                    });
                }
                request.Dispose();
                request = null;
            });
        }

        #endregion


        #region エラー処理
        ///  ダウンロードしている時にエラーとエラー発生次に何かの処理
        ///  ダウンロードの途中にエラー発生の時処理落ちるのを防止
        private void DownLoadErrorEvent(AssetBundleException ex, Action retryAction = null, Action endAction = null, int retryLimit = 3, float retryInterval = 0.1f)
        {
            if (ex.ErrorType == ErrorType.NotFound)
            {
                isRetryWaiting = true;

                // ポップアップ生成、ポップアップ管理は後ろになるようにする
                PopupDialog popup = PopupManager.Instance.CreateDefaultDialog();
                popup.OpenYes(ex.Message, 
                    LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.NetworkError.CommonCriticalError), 
                    LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Close))
                .Subscribe(val =>
                {
                    isRetryWaiting = false;
                    if (endAction != null)
                    {
                        endAction();
                    }

                    DownloadCancel();
                })
                .AddTo(this);

            }
            else if(retryCount < retryLimit)
            {
                // リトライ カウント制限数までリトライ
                retryCount++;
                isRetryWaiting = true;

                /* リトライ次空いてる時間のタイマー */
                IDisposable dispAssetRetry = Disposable.Empty;
                dispAssetRetry = Observable.Timer(TimeSpan.FromSeconds(retryInterval))
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        isRetryWaiting = false;
                        if (retryAction != null)
                        {
                            retryAction();
                        }
                        dispAssetRetry.Dispose();
                    }).AddTo(this);
            }
            else
            {
                // リトライ セアクセスしたカウントリセット
                retryCount = 0;
                if (downloadType == DownloadType.Default)
                {
                    downloadUI.CloseNewsPopup();
                }

                isRetryWaiting = true;

                // ポップアップ生成、ポップアップ管理は後ろになるようにする
                PopupDialog popup = PopupManager.Instance.CreateDefaultDialog();
                popup.OpenYesNo(ex.Message, 
                    LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Download.Retry), 
                    LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Yes),
                    LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.No)
                    )
                .Subscribe(val =>
                {
                    // リトライする
                    if (val == 1)
                    {
                        if (downloadType == DownloadType.Default)
                        {
                            downloadUI.ShowNews()
                            .Subscribe(data =>
                            {
                                isRetryWaiting = false;
                                if (retryAction != null)
                                {
                                    retryAction();
                                }
                            }, error =>
                            {
                                ExNetworkError(error);
                            }).AddTo(this);
                        }
                        else
                        {
                            isRetryWaiting = false;
                            if (retryAction != null)
                            {
                                retryAction();
                            }
                        }
                        
                    }
                    // ゲーム終了
                    else
                    {
                        if (endAction != null)
                        {
                            endAction();
                        }
                        DownloadCancel();
                    }

                }).AddTo(this);
            }
        }
        #endregion

        #region ダウンロードが完了を待つ用
        /// <summary>
        /// ダウンロード処理中の終わるまで待つ
        /// ダウンロード容量を越えるの時までダウンロード
        /// ダウンロードが終わると警告画面OK押してシーン移動
        /// </summary>
        private void WaitDownload()
        {
            downloadUI.UpdateProgress(currentDownloadSize, allDownloadSize);
            downloadUI.UpdateCount(currentCount, allCount);

            disposeWaitDownload = this.UpdateAsObservable()
                .TakeWhile(_ => currentDownloadSize < allDownloadSize)
                .Where(_ => isDownloading)
                .Subscribe(_ =>
                {
                    downloadUI.UpdateProgress(currentDownloadSize + progressSize, allDownloadSize);
                    downloadUI.UpdateCount(currentCount, allCount);
                },()=>
                {
                    isDownloading = false;
                    downloadUI.HideProgress();
                    downloadUI.HideDownlodingText();
                    downloadUI.ShowNextButton();
                    downloadUI.ClearNextButtnOnClickEvent();

                    downloadUI.NextButtonOnClick()
                              .Take(1)
                              .Subscribe(_ =>
                              {
                                  if (downloadType == DownloadType.Default)
                                  {
                                      downloadUI.CloseNewsPopup();
                                  }
                                  else if(downloadType == DownloadType.First)
                                  {
                                      downloadUI.StopMovie();
                                  }

                                  SceneManage.SceneLoader.Instance.LatestCreateSceneController.StopBGM();
                                  Screen.sleepTimeout = SleepTimeout.SystemSetting;

                                  onCompleted();
                              }).AddTo(this);

                    if (disposeWaitDownload != null)
                    {
                        disposeWaitDownload.Dispose();
                    }
                }).AddTo(this);
        }
        #endregion

        #region カスタム
        ///  ダウンロード画面を非表示
        public void HideDownload()
        {
            downloadUI.Hide();
        }

        ///  ゲームを再度起動するとエラーハンドルで再挑戦時間の時ＯＫ押すと他の処理できるのをキャンセル出来る中となる処理
        private void DownloadCancel()
        {
            isDownloading = false;


            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            if (disposeWaitDownload != null)
            {
                disposeWaitDownload.Dispose();
            }

            HideDownload();

            if (downloadType == DownloadType.Default)
            {
                downloadUI.CloseNewsPopup();
            }
            if (downloadType == DownloadType.First)
            {
                downloadUI.StopMovie();
            }


            SceneManage.SceneLoader.Instance.LatestCreateSceneController.StopBGM();

            // アセットバンドルのダウンロード、ロードリソース解除
            AssetLoader.Release();

            if (onCanceled != null)
            {
                onCanceled();
            }

        }
        private void ExNetworkError(Exception ex)
        {
            if (ex != null && ex is VELBEVEX.Network.NetworkException)
            {
                PopupDialog popup = PopupManager.Instance.CreateDefaultDialog();

                popup.OpenYes(ex.Message,
                              LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.NetworkError.CommonCriticalError),
                              LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Close))
                     .Subscribe(val =>
                     {
                         DownloadCancel();
                     });
            }
        }

        private void LoadBGM(Action loadEnd)
        {
            switch (downloadType)
            {
                case DownloadType.Default:
                    break;
                case DownloadType.Tuotorial:
                    SceneManage.SceneLoader.Instance.LatestCreateSceneController.StopBGM();
                    SceneManage.SceneLoader.Instance.LatestCreateSceneController.PlayBGM(bgmLabel);
                    break;
                case DownloadType.First:
                    SceneManage.SceneLoader.Instance.LatestCreateSceneController.StopBGM();
                    break;
            }

            loadEnd();
        }
        #endregion


        ///  GetAssetSize
        ///-----------------------------------------------------------
        /// チュートリアルボタン     -> GetAssetSizeData -> SoundManager.GetDownloadList(tutorialSoundName)
        /// 普通ゲームボタン         -> GetAssetSizeData -> GetMovieSizeData -> SoundManager.GetDownloadList
        /// OPビデオ進行初回         -> GetAssetSizeData -> GetMovieSizeData -> SoundManager.GetDownloadList
        ///-----------------------------------------------------------
        #region アセットサイズチェック
        /// <summary>
        /// アセットバンドル、チュートリアルセール情報を取る
        /// </summary>
        /// <param name="completed">情報を取るの成功したの時の取得動作処理</param>
        private void GetAssetSize(Action completed)
        {

            switch (downloadType)
            {
                case DownloadType.Default:
                case DownloadType.First:
                    GetAssetSizeData(() => {
                        GetMovieSizeData(() =>
                        {
                            soundList.AddRange(SoundManager.GetDownloadList());
                            completed();
                        });
                    });
                    break;
                case DownloadType.Tuotorial:
                    GetAssetSizeData(() => {
                        var streaming = SoundManager.GetDownloadList(tutorialSoundName);
                        if (streaming != null && streaming.Length > 0)
                        {
                            for (int i = 0; i < streaming.Length; i++)
                            {
                                soundList.Add(streaming[i]);
                            }
                        }
                        completed();
                    });
                    break;
            }
        }
        /// <summary>
        /// アセットバンドル情報を取る
        /// </summary>
        /// <param name="completed">取る値が成功した時実行流れ処理</param>
        private void GetAssetSizeData(Action completed)
        {
            string path = string.Empty;
            #if UNITY_EDITOR
            var selectBuildTarget = ConfigDeveloperPrefs.GetSelectValue(ConfigDeveloperPrefs.SELECT_BUILD_TARGET);
            path = selectBuildTarget == 0 ? "Android" : "iOS";
            #elif UNITY_ANDROID
            path = "Android";
            #elif UNITY_IOS
            path = "iOS";
            #endif

            var request = UnityEngine.Networking.UnityWebRequest.Get(string.Format(assetURLFormat, AssetBundleUtil.ResourceServerAddress, path, GetAssetTextName()));
            request.SendWebRequest();

            this.UpdateAsObservable()
                .First(_ => request.isDone)
                .Subscribe(_ =>
                {
                    if (request.isHttpError || request.isNetworkError)
                    {
                        this.SizeDataRequestError(() => {
                            GetAssetSizeData(completed);
                        });
                    }
                    else
                    {
                        string logAsset = request.downloadHandler.text;
                        CreateAssetSizeData(logAsset);
                        completed();
                    }

                    request.Dispose();
                    request = null;
                })
                .AddTo(this);
        }
        /// <summary>
        /// ムービー情報を取る
        /// </summary>
        /// <param name="completed">取る値が成功した時実行流れ処理</param>
        private void GetMovieSizeData(Action completed)
        {
            var request = UnityEngine.Networking.UnityWebRequest.Get(string.Format(movieURLFormat, AssetBundleUtil.ResourceServerAddress, movieText));
            request.SendWebRequest();

            this.UpdateAsObservable()
                .First(_ => request.isDone)
                .Subscribe(_ =>
                {
                    if (request.isHttpError || request.isNetworkError)
                    {
                        this.SizeDataRequestError(() => {
                            GetMovieSizeData(completed);
                        });
                    }
                    else
                    {
                        string logMovie = request.downloadHandler.text;
                        CreateMovieSizeData(logMovie);
                        completed();
                    }

                    request.Dispose();
                    request = null;
                })
                .AddTo(this);
        }
        private void SizeDataRequestError(Action retry)
        {
            // ポップアップ生成、ポップアップ管理は後ろになるようにする
            PopupDialog popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYesNo(string.Empty,
                LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Download.Retry),
                LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Yes),
                LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.No)
                )
                .Subscribe(val =>
                {
                    // 再度情報リクエスト
                    if (val == 1)
                    {
                        retry();
                    }
                    // ゲーム終了
                    else
                    {
                        DownloadCancel();
                        LoadingProgress.Instance.SetActiveLoadingProgress(false);
                    }
                });
        }

        /// <summary>
        /// 受け取ったアセットバンドルの値を辞書に格納
        /// </summary>
        /// <param name="data"></param>
        private void CreateAssetSizeData(string data)
        {
            string[] allData = data.Split('\n');

            for (int i = 0; i < allData.Length; i++)
            {
                var assetData = allData[i].Split(' ');
                if (!this.assetSizeDict.ContainsKey(assetData[0]))
                {
                    if (!string.IsNullOrEmpty(assetData[0]) && !string.IsNullOrEmpty(assetData[1]))
                    {
                        AssetSizeData sizeData = new AssetSizeData(long.Parse(assetData[1]), false);
                        this.assetSizeDict.Add(assetData[0], sizeData);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogFormat("同じkeyがあります", assetData[0]);
                }
            }
        }
        /// <summary>
        /// 受け取ったムービー値を辞書に格納
        /// </summary>
        /// <param name="data"></param>
        private void CreateMovieSizeData(string data)
        {
            string[] allData = data.Split('\n');

            for (int i = 0; i < allData.Length; i++)
            {
                var movieData = allData[i].Split(' ');
                if (!this.movieSizeDict.ContainsKey(movieData[0]))
                {
                    if (!string.IsNullOrEmpty(movieData[0]) && !string.IsNullOrEmpty(movieData[1]))
                    {
                        AssetSizeData sizeData = new AssetSizeData(long.Parse(movieData[1]), false);
                        this.movieSizeDict.Add(movieData[0], sizeData);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogFormat("同じkeyがあります", movieData[0]);
                }
            }
        }

        private string GetAssetTextName()
        {
            if(downloadType == DownloadType.Tuotorial)
            {
                return tutorialText;
            }
            return allAssetText;
        }
        #endregion

        protected override void OnDestroy()
        {
            isDownloading = false;

            if (disposeWaitDownload != null)
            {
                disposeWaitDownload.Dispose();
            }
            disposeWaitDownload = null;

            assetSizeDict.Clear();
            movieSizeDict.Clear();
            soundList.Clear();

            soundList = null;

            onCompleted = null;
            onCanceled = null;
            base.OnDestroy();
        }
    }

}

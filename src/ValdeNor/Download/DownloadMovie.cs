/*
 * Plays a movie on a RawImage through a VideoPlayer, taking the clip either from Resources or from
 * a file under the persistent data folder. LoadMovie picks the source. On the file path, a private
 * overload finds the local file or downloads it and reports an error type, which the public
 * overload turns into playback, a retry dialog or onError. Both SetMovie overloads set up the
 * render texture and audio and then call Prepare, and PrepareCompleted may start playback before
 * it calls loadEnd. While a movie plays, a per-frame watcher restarts it when the frame number
 * stalls for a second, and the pause and stop methods cancel that watcher.
 */
using ValdeNor.LocalizeText;
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;
using UniRx;
using UniRx.Triggers;
using VELBEVEX.AssetBundle;
using ValdeNor.UI;

namespace ValdeNor.Download
{
    public class DownloadMovie : MonoBehaviour
    {
        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private RawImage movieRawImage;
        [SerializeField] private AudioSource audioSource;

        /// <summary>
        /// Kept so PrepareCompleted can call it after the asynchronous Prepare finishes; OnDestroy
        /// clears it.
        /// </summary>
        private Action loadEnd;
        /// <summary>
        /// Subscription of the stall watcher started by StopComebackMovie; PauseMovie, StopMovie
        /// and OnDestroy dispose it so no automatic replay follows them.
        /// </summary>
        private IDisposable replayDisp = null;
        /// <summary>
        /// Set in OnDestroy; the download completion and the stall watcher check it, so once the
        /// object is gone they neither write, report nor replay.
        /// </summary>
        private bool isOndestroyed = false;
        /// <summary>
        /// True after PauseMovie or StopMovie and false again after PlayMovie; while it is true,
        /// the watcher's completion skips the replay, so a deliberately paused movie is not
        /// restarted.
        /// </summary>
        private bool isPauseSelf = false;
        /// <summary>
        /// Chooses the lookup in the private LoadMovie: false searches existing local files by
        /// name, ignoring the part after the last underscore, and true uses the exact path and
        /// downloads the file when it is absent.
        /// </summary>
        private bool isHashPath = false;
        /// <summary>
        /// False from the start of SetMovie until PrepareCompleted, and again after StopMovie;
        /// PlayMovie, PauseMovie and StopMovie do nothing while it is false, and the watcher ends
        /// when it turns false.
        /// </summary>
        private bool isOnPrepareCompleted = false;
        /// <summary>
        /// Whether PrepareCompleted starts playback itself; when it is false, the caller starts
        /// playback with PlayMovie.
        /// </summary>
        private bool isPlayPrepareCompleted = true;

        public bool IsPrepareCompleted
        {
            get { return this.isOnPrepareCompleted; }
        }

        public bool IsPlaying
        {
            get { return this.videoPlayer.isPlaying; }
        }

        /// <summary>
        /// Loads by AssetBundleConfig.LoadType, either from Resources as a VideoClip under movie/
        /// or as a file through the private overload. On the file path, the error type decides the
        /// outcome: None plays, Timeout and NotConnected ask whether to retry, Null calls onError
        /// without a dialog, and any other type shows a close dialog before onError.
        /// </summary>
        public void LoadMovie(string path, System.Action loadEnd, System.Action onError, bool isHashPath = false, bool isPlayCompleated = true)
        {
            this.isHashPath = isHashPath;
            this.isPlayPrepareCompleted = isPlayCompleated;
            this.loadEnd = loadEnd;

            // Transparent until a SetMovie overload sets it to white, so nothing shows while
            // loading.
            this.movieRawImage.color = Color.clear;

            if (AssetBundleConfig.LoadType == LoadType.ResourcesLoad)
            {
                Resources.LoadAsync<VideoClip>("movie/" + path)
                    .AsAsyncOperationObservable()
                    .Subscribe(re =>
                    {
                        SetMovie((VideoClip)re.asset);
                    }, ex =>
                    {
                        onError();
                    })
                    .AddTo(this);
            }
            else
            {
                //実際にロードを行うメソッド
                LoadMovie(path, (str, ex) =>
                {
                    //ロードの成否を返り値のExceptionから調べてError時の処理
                    if (ex.ErrorType == ErrorType.None)
                    {
                        // str is the local file path, played through the VideoPlayer's URL source.
                        SetMovie(str);
                    }
                    else if (ex.ErrorType == ErrorType.Timeout || ex.ErrorType == ErrorType.NotConnected)
                    {
                        var dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();

                        dialog.OpenYesNo(ex.Message, LocalizeTextManager.GetText(TextType.Download.Retry), LocalizeTextManager.GetText(TextType.Common.Yes), LocalizeTextManager.GetText(TextType.Common.No))
                            .Subscribe(val =>
                            {
                                // A result of 1 retries the whole load with the same arguments,
                                // except that playback after preparation is forced on; any other
                                // result calls onError.
                                if (val == 1)
                                {
                                    LoadMovie(path, loadEnd, onError, isHashPath, true);
                                }
                                else
                                {
                                    onError();
                                }
                            }).AddTo(this);
                    }
                    else if (ex.ErrorType == ErrorType.Null)
                    {
                        // Null comes from the name-search path when the local folder or a matching
                        // file is missing; no dialog is shown.
                        onError();
                    }
                    else
                    {
                        // Any other error type, such as NotFound from the download path, gets a
                        // single close dialog and no retry.
                        var dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();

                        dialog.OpenYes(ex.Message, LocalizeTextManager.GetText(TextType.NetworkError.CommonCriticalError), LocalizeTextManager.GetText(TextType.Common.Close))
                            .Subscribe(val =>
                            {
                                //ネット関係のエラー自体が出すように調整し、ここでは全てリトライしても変わらないものとして扱う
                                onError();
                            }).AddTo(this);
                    }
                });
            }
        }

        /// <summary>
        /// Prepares playback from a file path or URL. When either the player or the RawImage has no
        /// texture, it creates a 1280x720 render texture with a 24-bit depth buffer for both. It
        /// also sends audio track 0 to audioSource and widens the RawImage to 16:9 at its current
        /// height.
        /// </summary>
        private void SetMovie(string videoClipPath)
        {
            this.isOnPrepareCompleted = false;

            this.videoPlayer.playOnAwake = false;
            this.videoPlayer.source = VideoSource.Url;
            this.videoPlayer.url = videoClipPath;

            if (videoPlayer.targetTexture == null || movieRawImage.texture == null)
            {
                var rendertexture = new RenderTexture(1280, 720, 24);
                this.videoPlayer.targetTexture = rendertexture;
                this.movieRawImage.texture = rendertexture;
            }

            videoPlayer.EnableAudioTrack(0, true);
            videoPlayer.SetTargetAudioSource(0, audioSource);

            this.movieRawImage.color = Color.white;
            // Keeps the 1280:720 aspect at the image's current height; a rect 540 high gives a
            // ratio of 0.75 and a width of 960.
            float ratio = (movieRawImage.rectTransform.rect.height / 720);
            Debug.Log("Ratio = " + ratio);
            movieRawImage.rectTransform.sizeDelta = new Vector2(1280 * ratio, movieRawImage.rectTransform.sizeDelta.y);
            this.videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            // PrepareCompleted unsubscribes itself when it fires, so each later SetMovie call
            // subscribes it again.
            this.videoPlayer.prepareCompleted += this.PrepareCompleted;
            this.videoPlayer.errorReceived += ErrorReceived;
            // Preparation is asynchronous; playback starts only in PrepareCompleted or through a
            // later PlayMovie.
            this.videoPlayer.Prepare();
        }

        /// <summary>
        /// Same set-up as the string overload, but with the player's VideoClip source; used for
        /// clips loaded from Resources, and public so a caller can pass a clip directly.
        /// </summary>
        public void SetMovie(VideoClip clip)
        {
            this.isOnPrepareCompleted = false;
            
            this.videoPlayer.playOnAwake = false;
            this.videoPlayer.source = VideoSource.VideoClip;
            this.videoPlayer.clip = clip;

            if (videoPlayer.targetTexture == null || movieRawImage.texture == null)
            {
                var rendertexture = new RenderTexture(1280, 720, 24);
                this.videoPlayer.targetTexture = rendertexture;
                this.movieRawImage.texture = rendertexture;
            }

            videoPlayer.EnableAudioTrack(0, true);
            videoPlayer.SetTargetAudioSource(0, audioSource);

            this.movieRawImage.color = Color.white;
            // Same 16:9 width calculation as for the URL source.
            float ratio = (movieRawImage.rectTransform.rect.height / 720);
            Debug.Log("Ratio = " + ratio);
            movieRawImage.rectTransform.sizeDelta = new Vector2(1280 * ratio, movieRawImage.rectTransform.sizeDelta.y);
            this.videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            this.videoPlayer.prepareCompleted += this.PrepareCompleted;
            this.videoPlayer.errorReceived += ErrorReceived;
            this.videoPlayer.Prepare();
        }

        /// <summary>
        /// Marks the player ready, detaches itself, optionally plays and starts the stall watcher,
        /// then calls loadEnd. loadEnd runs whether or not playback was started here.
        /// </summary>
        private void PrepareCompleted(VideoPlayer player)
        {
            Debug.Log("PrepareCompleted");

            this.isOnPrepareCompleted = true;

            player.prepareCompleted -= this.PrepareCompleted;

            if (isPlayPrepareCompleted)
            {
                player.Play();
                StopComebackMovie();
            }

            if (loadEnd != null)
                loadEnd();

        }

        /// <summary>
        /// Any player error restarts playback through RePlayMovie; the PlayMovie call inside it
        /// does nothing unless the player was prepared.
        /// </summary>
        private void ErrorReceived(VideoPlayer player, string message)
        {
            StartCoroutine(RePlayMovie());
        }

        /// <summary>
        /// Plays only once the movie is prepared, clears the self-pause flag and starts a new stall
        /// watcher; calls made before preparation are ignored.
        /// </summary>
        public void PlayMovie()
        {
            if (this.isOnPrepareCompleted)
            {
                this.videoPlayer.Play();
                this.isPauseSelf = false;

                StopComebackMovie();
            }
        }

        /// <summary>
        /// Watches the playing movie every frame and restarts it once its frame number has stayed
        /// the same for one second.
        /// </summary>
        private void StopComebackMovie()
        {
            long currentFrame = 0;
            float stopTime = 0;

            bool isStop = false;

            replayDisp = this.UpdateAsObservable()
                    .Do(_ =>
                    {
                        // Accumulates time while the frame index stays the same and resets it when
                        // the frame moves; at 60 fps, about 60 unchanged frames reach one second.
                        if (videoPlayer.frame == currentFrame)
                        {
                            stopTime += Time.deltaTime;
                        }
                        else
                        {
                            currentFrame = videoPlayer.frame;
                            stopTime = 0f;
                        }
                    })
                    .TakeWhile(_=>!isStop && isOnPrepareCompleted)
                    .Subscribe(_ =>
                    {
                        // A one-second stall only sets the flag; the restart itself happens in the
                        // completion handler.
                        if (stopTime >= 1f)
                        {
                            isStop = true;
                            return;
                        }
                    }, 
                    () =>
                    {
                        // Restarts only a movie that still reports playing and was not paused by
                        // this class, so StopMovie, which sets isPauseSelf, does not lead to a
                        // replay.
                        if (!isOndestroyed && this.videoPlayer.isPlaying && !isPauseSelf)
                        {
                            StartCoroutine(RePlayMovie());
                        }
                    })
                    .AddTo(this);
        }

        /// <summary>
        /// Pauses, waits one frame and plays again; the pause disposes the old watcher and the play
        /// starts a fresh one.
        /// </summary>
        private IEnumerator RePlayMovie()
        {
            PauseMovie();

            yield return null;

            PlayMovie();
        }

        /// <summary>
        /// Pauses a prepared movie, marks the pause as deliberate and stops the watcher; nothing
        /// happens before preparation.
        /// </summary>
        public void PauseMovie()
        {
            if (this.isOnPrepareCompleted)
            {
                this.videoPlayer.Pause();
                this.isPauseSelf = true;
                if (replayDisp != null)
                {
                    replayDisp.Dispose();
                    replayDisp = null;
                }
            }

        }

        /// <summary>
        /// Stops the movie and releases the clip, and marks the player unprepared, so PlayMovie and
        /// PauseMovie do nothing until the next preparation. It also detaches the error handler.
        /// </summary>
        public void StopMovie()
        {
            if (this.isOnPrepareCompleted)
            {
                this.videoPlayer.Stop();
                this.videoPlayer.clip = null;
                this.isPauseSelf = true;
                this.isOnPrepareCompleted = false;
                if (replayDisp != null)
                {
                    replayDisp.Dispose();
                    replayDisp = null;
                }

                // The next SetMovie attaches the handler again.
                videoPlayer.errorReceived -= ErrorReceived;
            }

        }

        public void SetLoop(bool isLoop)
        {
            this.videoPlayer.isLooping = isLoop;
        }

        /// <summary>
        /// Detaches the textures, stops any clip, flags destruction for pending callbacks, disposes
        /// the watcher and removes both player handlers, so the player's events no longer call into
        /// this object.
        /// </summary>
        void OnDestroy()
        {
            videoPlayer.targetTexture = null;
            movieRawImage.texture = null;


            if(this.videoPlayer.clip != null)
            {
                this.videoPlayer.Stop();
                this.movieRawImage.texture = null;
            }

            this.videoPlayer.clip = null;

            this.isOndestroyed = true;

            if (replayDisp != null)
            {
                replayDisp.Dispose();
                replayDisp = null;
            }

            loadEnd = null;

            this.videoPlayer.prepareCompleted -= this.PrepareCompleted;
            this.videoPlayer.errorReceived -= ErrorReceived;
        }

        /// <summary>
        /// Resolves the local file for moviePath under persistentDataPath/movie/ and reports it to
        /// endEvent with an error type. Without the hash flag it only searches local files. With
        /// the flag, it returns an existing exact file, or deletes older files of the same base
        /// name and downloads the file from the resource server.
        /// </summary>
        private void LoadMovie(string moviePath, System.Action<string, AssetBundleException> endEvent)
        {
            //設定したローカルのパスを受け取る
            string localPath = string.Format("{0}/{1}{2}", Application.persistentDataPath, "movie/", moviePath);
            string directoryPath = Path.GetDirectoryName(localPath);

            if (!isHashPath)
            {

                // A missing folder is reported as Null with an empty path.
                if (!Directory.Exists(directoryPath))
                {
                    endEvent(string.Empty, new AssetBundleException(ErrorType.Null));
                    return;
                }

                string existPath = string.Empty;
                //ネーム検索
                //大本のファイル名
                string nowFileName = Path.GetFileNameWithoutExtension(moviePath);
                string[] files = Directory.GetFiles(directoryPath);

                for (int i = 0; i < files.Length; i++)
                {
                    //対象のパスのファイル名
                    string localFileName = Path.GetFileName(files[i]);
                    //Hashの消去
                    int pos = localFileName.LastIndexOf('_');
                    // Everything before the last underscore is compared with the requested name
                    // without its extension; for example, intro_ab12.mp4 matches a request for
                    // intro.mp4.
                    string localFileNameOut = localFileName.Substring(0, pos);

                    //nowFileNameとlocalFileNameOutが一緒の場合該当ファイルあり
                    if (nowFileName == localFileNameOut)
                    {
                        existPath = files[i];
                        // The first match in Directory.GetFiles order is used.
                        break;
                    }
                }

                // No match is reported in the same way as a missing folder.
                if (string.IsNullOrEmpty(existPath))
                {
                    endEvent(string.Empty, new AssetBundleException(ErrorType.Null));
                    return;
                }

                endEvent(existPath, new AssetBundleException(ErrorType.None));
                return;
            }


            // The server path mirrors the local one: both end in movie/ followed by moviePath.
            var url = AssetBundleUtil.ResourceServerAddress + "movie/" + moviePath;

            //ローカルに存在しているか確認
            if (File.Exists(localPath))
            {
                // A file at the exact path, including its part after the underscore, counts as
                // complete and is not downloaded again.
                endEvent(localPath, new AssetBundleException(ErrorType.None));
                return;
            }

            //なければ作成する
            //作成の時にディレクトリが無いかもしれないので確認
            if (!Directory.Exists(directoryPath))
            {
                //URLからファイル名を外したディレクトリ情報をローカルパスに変えたディレクトリがなければ作成
                Directory.CreateDirectory(directoryPath);
            }
            else
            {
                //あったらファイル名を検索して，ハッシュ値が更新されていれば更新
                //ファイルパスからファイル名のみを取ってきれいいしまょう．
                string nowFileName = Path.GetFileName(moviePath);
                //Hashの消去
                int pos = nowFileName.LastIndexOf('_');
                // Base name of the requested file, such as intro for intro_v2.mp4; every local
                // file with the same base is deleted before the new one is written.
                string nowFileNameOut = nowFileName.Substring(0, pos);

                string[] files = Directory.GetFiles(directoryPath);

                for (int i = 0; i < files.Length; i++)
                {
                    //対象のパスのファイル名
                    string localFileName = Path.GetFileName(files[i]);
                    //Hashの消去
                    pos = localFileName.LastIndexOf('_');
                    string localFileNameOut = localFileName.Substring(0, pos);

                    //nowFileNameとlocalFileNameOutが一緒の場合でHashが違う場合上書き
                    if (nowFileNameOut == localFileNameOut)
                    {
                        //ディレクトリにバンドルが残っていたら削除する
                        File.Delete(files[i]);
                    }
                }
            }
            //ネット接続開始を記録しておく
            //不安定なネットワーク状況下でいつまでもロード待ちを避ける

            var request = UnityEngine.Networking.UnityWebRequest.Get(url);
            // The download handler is then released together with the request in the completion
            // handler.
            request.disposeDownloadHandlerOnDispose = true;

            // The request runs on its own; its progress is polled below rather than awaited.
            request.SendWebRequest();

            // Seconds without any change in downloadProgress; reaching
            // AssetBundleConfig.TimeOutSeconds ends the wait as a timeout, so a slow but moving
            // download does not time out.
            float stopTime = 0;

            float progress = 0;

            this.FixedUpdateAsObservable()
                .Do(_ =>
                {
                    // Inside FixedUpdate, Time.deltaTime returns the fixed step, so stopTime adds
                    // one fixed step for each unchanged poll.
                    if (progress == request.downloadProgress)
                    {
                        stopTime += Time.deltaTime;
                    }
                    else
                    {
                        progress = request.downloadProgress;
                        stopTime = 0f;
                    }
                })
                .TakeWhile(_ => (!request.isDone || !request.downloadHandler.isDone)
                                && stopTime < AssetBundleConfig.TimeOutSeconds)
                .Subscribe(p =>
                {
                    progress = request.downloadProgress;
                },
                () =>
                {
                    // isDone is still false when the stall limit or the object's destruction ended
                    // the stream; only the stall limit reports Timeout.
                    if (isOndestroyed)
                    {
                    }
                    else if (request.isDone)
                    {
                        if (!request.isNetworkError && !request.isHttpError)
                        {
                            // The whole body is held in memory and written at once; File.Create
                            // replaces any file of that name.
                            using (FileStream fileStream = File.Create(localPath))
                            {
                                //FileStreamを閉じると自動的にファイルの実体を閉じてくれ、
                                //Stream -> BinaryWriterと変換し
                                using (BinaryWriter bw = new BinaryWriter(fileStream))
                                {

                                    //書くべきデータを渡して書き込んだらすぐ閉じ
                                    bw.Write(request.downloadHandler.data);
                                }
                            }
                            endEvent(localPath, new AssetBundleException(ErrorType.None));
                        }
                        else
                        {
                            // A failed request is reported as NotConnected when the device has no
                            // network and as NotFound otherwise, which LoadMovie shows without a
                            // retry.
                            if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
                            {
                                endEvent(localPath, new AssetBundleException(ErrorType.NotConnected));
                            }
                            else {
                                endEvent(localPath, new AssetBundleException(ErrorType.NotFound));
                            }
                        }
                    }
                    else if (stopTime >= AssetBundleConfig.TimeOutSeconds)
                    {
                        endEvent(localPath, new AssetBundleException(ErrorType.Timeout));
                    }

                    // Runs after each outcome above, destruction included.
                    request.Dispose();
                    request = null;
                });
        }
    }
}

/*
 * Loads a scenario asset into a list of command objects, and a coroutine started by Play walks
 * that list. The public controls (Stop, Skip, FastForward, taps) only set shared flags such as
 * isStopped, isSkip, isFastForward and isTapped, which the coroutine and its wait loops read every
 * frame. Initialize should finish before Play when voices or actor animations are needed; Play
 * loads the scenario itself only if the id differs from the one already loaded. The result stream
 * emits once, Finsished at the end or DanceBattle when a battle line has loaded its settings, and
 * completes without a value after Stop. Commands call back into the public methods in the middle
 * region, which return streams that complete at once when the 2D or 3D view is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using CRI.Adx2;
using Game.Require;
using VELBEVEX.AssetBundle;
using ValdeNor.Database;
using ValdeNor.DanceBattle;
using ValdeNor.DanceBattle.KillerTrick;
using ValdeNor.Story;

namespace ValdeNor.Scenario
{
    /// <summary>
    /// シナリオプレイヤー。シナリオデータを読み込み、行（コマンド）を順に実行する。
    /// Serial の行は終わるまで待ち、Parallel の行は待たずに次へ進む。タップ待ちの行では
    /// タップ（自動モードではボイスの終了と一定時間）を待つ。スキップでは次の区切りまでの行を
    /// FastForward で終了後の状態にする。表示は ScenarioView と Scenario3d、メッセージは
    /// IScenarioMessageView に任せ、表示したメッセージはログに残す。
    /// </summary>
    public class ScenarioPlayer : MonoBehaviour
    {
        #region UnityEditor上設定項目
        /// <summary>2Dの表示（メッセージ、背景、静止画、フェード、フィルター）</summary>
        [SerializeField] ScenarioView view;
        /// <summary>3Dの表示（キャラクター、カメラ）</summary>
        [SerializeField] Scenario3d scenario3d;
        /// <summary>画面全体のタップ</summary>
        [SerializeField] Button screenButton;
        /// <summary>キャラクターの立ち位置</summary>
        [SerializeField] ScenarioCharaPositionData charaPositionData;
        /// <summary>自動モードでボイスの終了後に次へ進むまでの時間（秒）</summary>
        [SerializeField] float autoWaitTime = 1.5f;
        #endregion

        /// <summary>シナリオデータの置き場所（種類ごとのフォルダ）</summary>
        private const string scenarioPathFormat = "Scenario/{0}/{1}";
        /// <summary>シナリオ中のダンスバトルの設定の置き場所</summary>
        private const string danceBattlePathFormat = "Scenario/DanceBattle/{0}";

        /// <summary>読み込んだシナリオの行</summary>
        private readonly List<ScenarioCommand> commands = new List<ScenarioCommand>();
        /// <summary>表示したメッセージ</summary>
        private readonly List<MessageLogData> logList = new List<MessageLogData>();
        /// <summary>StoreChara で保存したキャラクターの状態</summary>
        private readonly Dictionary<CharaId, CharaState> storedCharas = new Dictionary<CharaId, CharaState>();
        /// <summary>終わりを待たずに進んだ行の購読</summary>
        private readonly List<IDisposable> parallelDisposers = new List<IDisposable>();

        /// <summary>
        /// Null until MessageView is first read, which then fills it with the 2D view.
        /// </summary>
        private IScenarioMessageView messageView;
        /// <summary>
        /// Id of the loaded commands. Play compares against it to decide whether to load again, and
        /// DanceBattle uses it to find the battle file.
        /// </summary>
        private string scenarioId = string.Empty;
        private StorySceneData sceneData;
        /// <summary>
        /// Set by SetCommands: true only when the scenario has at least one message and every
        /// message has a voice label.
        /// </summary>
        private bool isFullVoice;

        /// <summary>
        /// Observer of the running Play. Finish and Stop clear it before notifying, so it is
        /// notified at most once.
        /// </summary>
        private IObserver<ScenarioPlayerResult> resultObserver;
        /// <summary>
        /// Filled by the DanceBattle line once its file has loaded. PlayCoroutine checks it after
        /// every line and ends with a DanceBattle result when it is set.
        /// </summary>
        private StoryDanceBattleData danceBattleData;
        /// <summary>
        /// A field rather than a loop variable, so DanceBattle can record which line reserved the
        /// battle.
        /// </summary>
        private int currentIndex;
        private bool isPlaying;
        /// <summary>
        /// isSkip lasts until the skipped range is done, isFastForward is consumed by the next wait
        /// that checks it, and isStopped ends every wait loop.
        /// </summary>
        private bool isSkip;
        private bool isFastForward;
        private bool isStopped;
        /// <summary>
        /// isWaitingTap is true only inside WaitTap, and OnTap records taps only then.
        /// </summary>
        private bool isWaitingTap;
        private bool isTapped;

        /// <summary>
        /// StopVoice stops only the voice handle. The BGM and environment handles are kept for
        /// PitchBgm and PitchEnv, and the SE handle for WaitSe.
        /// </summary>
        private PlayInfo voicePlayInfo;
        private PlayInfo bgmPlayInfo;
        private PlayInfo envPlayInfo;
        private PlayInfo sePlayInfo;

        /// <summary>
        /// 再生開始位置。これより前の行は FastForward で終了後の状態にしてから再生する
        /// （ダンスバトル後の再開など）
        /// </summary>
        public int FastForwardIndex { get; set; }

        /// <summary>3Dの表示。シーンが自分の Scenario3d を渡す</summary>
        public Scenario3d Scenario3d { set { scenario3d = value; } }

        /// <summary>チュートリアルの途中から: サーバーに保存された進行度まで済んだチェックポイント行の次</summary>
        private int checkPointIndex;

        /// <summary>自動モードか</summary>
        public bool IsAuto { get; private set; }

        /// <summary>メッセージの表示先</summary>
        private IScenarioMessageView MessageView
        {
            get
            {
                if (messageView == null)
                {
                    messageView = view;
                }
                return messageView;
            }
        }

        private void Start()
        {
            if (screenButton != null)
            {
                // Taps anywhere on screen reach OnTap, which ignores them unless WaitTap is
                // running.
                screenButton.OnClickAsObservable()
                    .Subscribe(_ => OnTap())
                    .AddTo(this);
            }
        }

        #region 再生
        /// <summary>
        /// シナリオと、ボイスのキューシート、3Dキャラクターのアニメーションを読み込む
        /// </summary>
        /// <param name="scenarioId">シナリオID（例: ma001_001）</param>
        /// <param name="sceneData">ストーリーシーンのデータ（報酬をダンスバトルへ引き継ぐ）</param>
        /// <param name="voiceCueSheetNames">読み込むボイスのキューシート</param>
        /// <param name="isAuto">自動モードで始めるか</param>
        /// <returns>読み込みが終わると1回通知して完了する</returns>
        public IObservable<Unit> Initialize(string scenarioId, StorySceneData sceneData = null, string[] voiceCueSheetNames = null, bool isAuto = false)
        {
            this.sceneData = sceneData;
            // Also updates the auto mark and the prompt on the view.
            SetAuto(isAuto);

            var loads = new List<IObservable<Unit>>();
            loads.Add(LoadScenario(scenarioId));

            if (voiceCueSheetNames != null && voiceCueSheetNames.Length > 0)
            {
                // SoundManager.LoadCueSheet reports through a callback, so it is wrapped as a
                // one-value stream that WhenAll can wait on.
                loads.Add(Observable.Create<Unit>(observer =>
                {
                    SoundManager.LoadCueSheet(voiceCueSheetNames, _ =>
                    {
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    });
                    return Disposable.Empty;
                }));
            }

            // Animations are loaded once per Scenario3d; a later Initialize reuses the clips
            // already set.
            if (scenario3d != null && scenario3d.AnimationClips == null)
            {
                loads.Add(ScenarioActorAnimationData.LoadAsObservable()
                    .Do(data => scenario3d.AnimationClips = data.animations)
                    .AsUnitObservable()
                    // モーションのバンドルがなくてもシナリオは進める（キャラクターはポーズを変えない）
                    .Catch((AssetBundleException ex) => { Debug.LogWarning("ScenarioPlayer: no actor animations " + ex.Message); return Observable.ReturnUnit(); }));
            }

            // Waits for the scenario, the cue sheets and the animations together, in any order.
            return loads.WhenAll();
        }

        /// <summary>
        /// シナリオを再生する。最後まで進むと Finsished、ダンスバトルの行では DanceBattle を
        /// 通知して完了する。Stop で止めたときは通知せずに完了する
        /// </summary>
        public IObservable<ScenarioPlayerResult> Play(string scenarioId)
        {
            // A scenario that was not loaded by Initialize is loaded first.
            IObservable<Unit> load = this.scenarioId == scenarioId ? Observable.ReturnUnit() : LoadScenario(scenarioId);

            // Loading finishes before the coroutine starts, so the commands and checkPointIndex
            // are ready when the start index is computed. TakeUntilDestroy ends the stream if the
            // player is destroyed first.
            return load
                .ContinueWith(_ => Observable.FromCoroutine<ScenarioPlayerResult>(observer => PlayCoroutine(observer)))
                .TakeUntilDestroy(this);
        }

        /// <summary>再生を止める</summary>
        public void Stop()
        {
            // Every wait loop reads isStopped, so the coroutine exits on its next check without
            // reaching Finish.
            isStopped = true;
            StopVoice();
            DisposeParallel();

            // Completes without a value; the observer is cleared first so a later Finish has
            // nothing left to notify.
            if (resultObserver != null)
            {
                var observer = resultObserver;
                resultObserver = null;
                isPlaying = false;
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// 次の区切り（Separator の行）またはシナリオの終わりまで飛ばす
        /// </summary>
        public void Skip()
        {
            if (isPlaying)
            {
                // The voice is cut at once; on its next step PlayCoroutine fast-forwards the lines
                // up to the next separator.
                isSkip = true;
                StopVoice();
            }
        }

        /// <summary>
        /// 実行中の行を終了後の状態にし、タップ待ちなら次へ進める
        /// </summary>
        public void FastForward()
        {
            if (isPlaying)
            {
                // The flag stays set until WaitCommand or WaitTap consumes it, so a request made
                // between lines ends the next wait that checks it.
                isFastForward = true;
            }
        }

        /// <summary>自動モードの切り替え</summary>
        public void SetAuto(bool isAuto)
        {
            // IsAuto is set even without a view, so WaitTap's auto advance still works.
            IsAuto = isAuto;
            if (view == null)
            {
                return;
            }

            if (isAuto)
            {
                // Entering auto hides the tap prompt. Leaving auto does not show it again;
                // ShowPromptIfNeeded does that.
                view.HidePrompt();
                view.ShowAutoPlayingMark();
            }
            else
            {
                view.HideAutoPlayingMark();
            }
        }

        /// <summary>タップ待ちの間ならタップ進行の表示を出す（自動モードを切ったとき）</summary>
        public void ShowPromptIfNeeded()
        {
            if (isWaitingTap && !IsAuto && view != null)
            {
                view.ShowPrompt();
            }
        }

        /// <summary>シナリオの表示の切り替え（ログ、かくす）</summary>
        public void CanvasActive(bool isActive)
        {
            if (view == null)
            {
                return;
            }

            if (isActive)
            {
                view.Display();
            }
            else
            {
                view.Hide();
            }
        }

        /// <summary>表示したメッセージの一覧</summary>
        public List<MessageLogData> GetLogList()
        {
            // Returns the live list, not a copy; SetCommands clears it when another scenario
            // loads.
            return logList;
        }

        /// <summary>すべてのメッセージにボイスがあるか</summary>
        public bool IsFullVoice()
        {
            return isFullVoice;
        }

        private void OnTap()
        {
            // Taps outside WaitTap are dropped, and WaitTap resets isTapped anyway, so a tap
            // during a Serial line never carries over to the next prompt.
            if (isWaitingTap)
            {
                isTapped = true;
            }
        }

        private IObservable<Unit> LoadScenario(string scenarioId)
        {
            // ダウンロードしたバンドルになければアプリ内の Resources の同じパスから読む
            return AssetLoader.LoadAsObservable<ScenarioData>(ScenarioPath(scenarioId))
                .Catch((AssetBundleException ex) => Observable.Return(Resources.Load<ScenarioData>(ScenarioPath(scenarioId))).Where(data => data != null))
                .Do(data =>
                {
                    // scenarioId and the commands change only when data arrives. If neither the
                    // bundle nor Resources has the asset, Where leaves the stream empty and the
                    // previous commands stay. Errors other than AssetBundleException are logged
                    // here and passed on.
                    this.scenarioId = scenarioId;
                    SetCommands(data);
                }, ex => Debug.LogError("ScenarioPlayer: " + scenarioId + " " + ex.Message))
                .AsUnitObservable();
        }

        /// <summary>
        /// シナリオIDの先頭2文字が種類を表す。例: tu001_001 は Scenario/Tutorial/tu001_001
        /// </summary>
        private static string ScenarioPath(string scenarioId)
        {
            // Example: "ma001_001" has prefix "ma" and maps to Scenario/Main/ma001_001.
            string prefix = scenarioId.Length >= 2 ? scenarioId.Substring(0, 2) : scenarioId;
            string folder;
            // Prefixes not listed go to Other; an id shorter than two characters is used whole as
            // its prefix, so "x" gives Scenario/Other/x.
            switch (prefix)
            {
                case "tu": folder = "Tutorial"; break;
                case "ma": folder = "Main"; break;
                case "ev": folder = "Event"; break;
                case "ch":
                case "ki":
                case "pr":
                case "sk":
                case "sl": folder = "Character"; break;
                case "sh": folder = "Short"; break;
                case "vo": folder = "Voice"; break;
                default: folder = "Other"; break;
            }
            return string.Format(scenarioPathFormat, folder, scenarioId);
        }

        private void SetCommands(ScenarioData data)
        {
            // The log and the stored character states belong to one scenario, so they are reset
            // together with the commands.
            commands.Clear();
            logList.Clear();
            storedCharas.Clear();

            int messageCount = 0;
            int voiceCount = 0;
            checkPointIndex = 0;
            foreach (var param in data.param)
            {
                commands.Add(CreateCommand(param));
                // A checkpoint counts only while the tutorial is unfinished and its argument is at
                // most the saved progress. checkPointIndex becomes the index after that
                // checkpoint, and a later qualifying checkpoint overwrites an earlier one.
                // Example: checkpoints with arguments 1 and 3 at indexes 4 and 10, with progress
                // 2, give checkPointIndex 5.
                if ((CommandId)param.Command == CommandId.TutorialCheckPoint && !User.User.IsTutorialEnd && ArgInt(param, 0) <= DontDestroy<Tutorial.TutorialManager>.Instance.Progress)
                {
                    checkPointIndex = commands.Count;
                }
                if ((CommandId)param.Command == CommandId.ShowMessage)
                {
                    messageCount++;
                    // Argument 2 of a ShowMessage row is its voice label.
                    if (!string.IsNullOrEmpty(param.GetArg(2)))
                    {
                        voiceCount++;
                    }
                }
            }
            // Example: 10 messages with 10 voice labels give true, 10 messages with 9 give false,
            // and a scenario with no messages gives false.
            isFullVoice = messageCount > 0 && messageCount == voiceCount;
        }

        private IEnumerator PlayCoroutine(IObserver<ScenarioPlayerResult> observer)
        {
            // Each run resets the control flags, so a skip or fast-forward requested before Play
            // has no effect.
            resultObserver = observer;
            isPlaying = true;
            isStopped = false;
            isSkip = false;
            isFastForward = false;
            danceBattleData = null;

            // Resuming: the lines before the resume index only set the state they leave behind.
            int startIndex = Mathf.Clamp(Mathf.Max(FastForwardIndex, checkPointIndex), 0, commands.Count);
            if (startIndex > 0)
            {
                yield return FastForwardRange(0, startIndex);
            }

            for (currentIndex = startIndex; currentIndex < commands.Count; currentIndex++)
            {
                if (isStopped)
                {
                    yield break;
                }

                if (isSkip)
                {
                    // The separator line itself does nothing, so playing resumes after it.
                    int end = NextSeparator(currentIndex);
                    yield return FastForwardRange(currentIndex, end);
                    // isFastForward is cleared too, so a request made during the skip does not cut
                    // short the line after it.
                    isSkip = false;
                    isFastForward = false;
                    currentIndex = end;
                    continue;
                }

                var command = commands[currentIndex];
                IObservable<Unit> stream;
                try
                {
                    stream = command.Execute(this);
                }
                catch (Exception ex)
                {
                    // 1行の失敗（読めないアセットなど）でシナリオ全体を止めない
                    Debug.LogError("ScenarioPlayer: " + command.commandId + " " + ex.Message);
                    stream = Observable.ReturnUnit();
                }
                // Parallel lines are subscribed and left running. Their subscriptions are disposed
                // only at the normal end, on Stop or on destroy, not when skipping.
                if (command.RunType == RunType.Parallel)
                {
                    parallelDisposers.Add(stream.Subscribe(_ => { }, ex => Debug.LogError(ex.Message)));
                }
                else
                {
                    yield return WaitCommand(command, stream);
                }

                // Stop may arrive during the wait; Stop has already completed the observer, so the
                // loop simply leaves.
                if (isStopped)
                {
                    yield break;
                }

                // The DanceBattle line sets this from its load. For a Serial battle line, that
                // load has finished before this check.
                if (danceBattleData != null)
                {
                    // バトルへ。終わると DanceBattleMain がこの次の行から再開させる
                    Finish(new ScenarioPlayerResult(ScenarioPlayerResult.Type.DanceBattle, danceBattleData));
                    yield break;
                }

                // After a skip no tap is awaited, so the skip continues on the next iteration.
                if (command.postCommand == PostCommand.WaitTap && !isSkip)
                {
                    yield return WaitTap();
                }
            }

            // Normal end: parallel lines and the voice are stopped before the result is sent.
            DisposeParallel();
            StopVoice();
            Finish(new ScenarioPlayerResult(ScenarioPlayerResult.Type.Finsished));
        }

        private void Finish(ScenarioPlayerResult result)
        {
            isPlaying = false;
            if (resultObserver == null)
            {
                return;
            }

            // The observer is taken and cleared before OnNext, so a Stop called from the
            // subscriber finds nothing to complete a second time.
            var observer = resultObserver;
            resultObserver = null;
            observer.OnNext(result);
            observer.OnCompleted();
        }

        /// <summary>
        /// Serial の行の終わりを待つ。スキップか早送りが来たら、その行を終了後の状態にして進む
        /// </summary>
        private IEnumerator WaitCommand(ScenarioCommand command, IObservable<Unit> stream)
        {
            bool isDone = false;
            // An error ends the wait the same way as completion, so one failing line does not hold
            // up the scenario.
            var disposer = stream.Subscribe(_ => { }, ex =>
            {
                Debug.LogError("ScenarioPlayer: " + command.commandId + " " + ex.Message);
                isDone = true;
            }, () => isDone = true);

            while (!isDone && !isStopped)
            {
                // The running stream is disposed before the line's FastForward runs, so the two
                // never overlap. isFastForward is consumed here, while isSkip is left for
                // PlayCoroutine to skip on from the next line.
                if (isSkip || isFastForward)
                {
                    isFastForward = false;
                    disposer.Dispose();
                    yield return WaitObservable(command.FastForward(this));
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// タップを待つ。自動モードではボイスが終わってから autoWaitTime 後に進む
        /// </summary>
        private IEnumerator WaitTap()
        {
            // isTapped is reset on entry, so only taps made after the prompt appears count.
            isWaitingTap = true;
            isTapped = false;
            if (!IsAuto && view != null)
            {
                view.ShowPrompt();
            }

            float autoTimer = 0f;
            while (!isTapped && !isSkip && !isFastForward && !isStopped)
            {
                // The timer grows only while no voice is playing and is not reset when one starts.
                // Example: with autoWaitTime 1.5 and a 3-second voice, the line advances about 4.5
                // seconds after the wait begins.
                if (IsAuto && !IsVoicePlaying())
                {
                    autoTimer += Time.deltaTime;
                    if (autoTimer >= autoWaitTime)
                    {
                        break;
                    }
                }
                yield return null;
            }

            // isFastForward is consumed here as well, and advancing stops the voice even if it has
            // not finished.
            isWaitingTap = false;
            isTapped = false;
            isFastForward = false;
            if (view != null)
            {
                view.HidePrompt();
            }
            StopVoice();
        }

        /// <summary>
        /// start から end の手前までの行を FastForward で実行する。同じキーの行は最後の1つだけ
        /// </summary>
        private IEnumerator FastForwardRange(int start, int end)
        {
            // The first pass records, for each key, the last index where it appears in the range.
            var lastIndex = new Dictionary<string, int>();
            for (int i = start; i < end; i++)
            {
                string key = commands[i].MakeKey();
                if (key != null)
                {
                    lastIndex[key] = i;
                }
            }

            for (int i = start; i < end; i++)
            {
                if (isStopped)
                {
                    yield break;
                }

                string key = commands[i].MakeKey();
                // Example: SetBgImage at 3, 9 and 15 in the range runs only at 15, while
                // SetBgColor has its own key and its last line runs too. Lines without a key all
                // run in order.
                if (key != null && lastIndex[key] != i)
                {
                    continue;
                }
                // Each line's fast-forward finishes before the next starts, so later lines
                // override earlier state in scenario order.
                yield return WaitObservable(commands[i].FastForward(this));
            }
        }

        private IEnumerator WaitObservable(IObservable<Unit> stream)
        {
            // Errors are logged and end the wait like completion; isStopped also ends it.
            bool isDone = false;
            stream.Subscribe(_ => { }, ex =>
            {
                Debug.LogError("ScenarioPlayer: " + ex.Message);
                isDone = true;
            }, () => isDone = true);

            while (!isDone && !isStopped)
            {
                yield return null;
            }
        }

        /// <summary>index 以降で最初の区切りの行。なければ行数</summary>
        private int NextSeparator(int index)
        {
            // The search includes index itself, so a separator on the current line gives an empty
            // range.
            for (int i = index; i < commands.Count; i++)
            {
                if (commands[i].commandId == CommandId.Separator)
                {
                    return i;
                }
            }
            return commands.Count;
        }

        private void DisposeParallel()
        {
            foreach (var disposer in parallelDisposers)
            {
                disposer.Dispose();
            }
            parallelDisposers.Clear();
        }

        private void OnDestroy()
        {
            // Same cleanup as Stop but without completing the observer; Play's TakeUntilDestroy
            // ends that stream.
            isStopped = true;
            DisposeParallel();
            StopVoice();
        }
        #endregion

        #region コマンドから呼ばれる処理
        /// <summary>フェードイン（color から透明へ）</summary>
        public IObservable<Unit> FadeIn(float duration, Color color)
        {
            // Without a 2D view the fade completes at once, so the line does not wait.
            return view != null ? view.FadeIn(duration, color) : Observable.ReturnUnit();
        }

        /// <summary>フェードアウト（透明から color へ）</summary>
        public IObservable<Unit> FadeOut(float duration, Color color)
        {
            return view != null ? view.FadeOut(duration, color) : Observable.ReturnUnit();
        }

        /// <summary>StoreChara で保存した状態でキャラクターを出し直す。読み込みは待たない</summary>
        public void LoadChara(CharaId charaId)
        {
            CharaState state;
            // Does nothing without a 3D view or an earlier StoreChara for this character.
            if (scenario3d == null || !storedCharas.TryGetValue(charaId, out state))
            {
                return;
            }

            // An empty stored pose is passed to SetChara as null.
            string poseName = string.IsNullOrEmpty(state.poseName) ? null : state.poseName;
            // Face and gaze are applied only after SetChara completes, with zero fade and a
            // responsiveness of 100 instead of the default 5. The chain is tied to this component,
            // not to the scenario line.
            scenario3d.SetChara(charaId, state.position, state.costumeId, poseName, false, true, state.rotateY)
                .ContinueWith(_ => scenario3d.ChangeFace(charaId, state.faceId, 0f, 0f))
                .ContinueWith(_ => scenario3d.LookAt(charaId, state.lookAtTarget, 100f, 0f, false))
                .Subscribe(_ => { }, ex => Debug.LogError(ex.Message))
                .AddTo(this);
        }

        /// <summary>キャラクターの状態を保存する</summary>
        private void StoreChara(CharaId charaId)
        {
            if (HasActor(charaId))
            {
                // A later StoreChara for the same character replaces the saved state.
                storedCharas[charaId] = scenario3d.GetCharaState(charaId);
            }
        }

        /// <summary>キャラクターを隠す</summary>
        public void HideChara(CharaId charaId)
        {
            if (HasActor(charaId))
            {
                scenario3d.HideChara(charaId);
            }
        }

        /// <summary>表情を変える</summary>
        public IObservable<Unit> ChangeFace(CharaId charaId, int faceId, float duration = 0f, float delay = 0f)
        {
            return HasActor(charaId) ? scenario3d.ChangeFace(charaId, faceId, duration, delay) : Observable.ReturnUnit();
        }

        /// <summary>視線を向ける</summary>
        public IObservable<Unit> LookAt(CharaId charaId, LookAtTarget target, float responsiveness = 5f, float delay = 0f, bool eyeOnly = false)
        {
            return HasActor(charaId) ? scenario3d.LookAt(charaId, target, responsiveness, delay, eyeOnly) : Observable.ReturnUnit();
        }

        /// <summary>
        /// カメラを寄せる。背景も同じ向きへ寄せる
        /// </summary>
        public IObservable<Unit> CameraZoom(CameraTarget charaId, CameraTarget charaId2, float scale, float duration, Ease ease)
        {
            var streams = new List<IObservable<Unit>>();
            // dir stays zero unless the 3D zoom runs and fills it, so the background zoom gets a
            // zero direction when an actor is missing.
            Vector3 dir = Vector3.zero;
            // CameraTarget values are cast to CharaId for the actor check; a second target of None
            // zooms on one character.
            if (HasActor((CharaId)charaId) && (charaId2 == CameraTarget.None || HasActor((CharaId)charaId2)))
            {
                streams.Add(scenario3d.CameraZoom(charaId, charaId2, duration, scale, ease, out dir));
            }
            if (view != null)
            {
                streams.Add(view.CameraZoom(scale, duration, ease, dir));
            }
            return streams.WhenAll();
        }

        /// <summary>カメラと背景を元に戻す</summary>
        public IObservable<Unit> CameraReset(float duration, Ease ease)
        {
            // Each part resets only when it exists; the line ends when all present parts have
            // finished.
            var streams = new List<IObservable<Unit>>();
            if (scenario3d != null)
            {
                streams.Add(scenario3d.CameraReset(duration, ease));
            }
            if (view != null)
            {
                streams.Add(view.CameraReset(duration, ease));
            }
            return streams.WhenAll();
        }

        /// <summary>フィルターをかける</summary>
        public IObservable<Unit> Filter(Filter.FilterType filterType)
        {
            // Sepia has its own calls on both views. Every other type goes to FilterMonitor, and
            // only the 2D view receives the type.
            if (filterType == Scenario.Filter.FilterType.Sepia)
            {
                if (view != null) view.FilterSepia();
                if (scenario3d != null) scenario3d.FilterSepia();
            }
            else
            {
                if (view != null) view.FilterMonitor(filterType);
                if (scenario3d != null) scenario3d.FilterMonitor();
            }
            // Filters apply immediately, so the line never waits.
            return Observable.ReturnUnit();
        }

        /// <summary>フィルターを外す</summary>
        public IObservable<Unit> FilterCancel()
        {
            if (view != null) view.FilterCancel();
            if (scenario3d != null) scenario3d.FilterCancel();
            return Observable.ReturnUnit();
        }

        /// <summary>静止画を隠す</summary>
        public IObservable<Unit> HideStill()
        {
            if (view != null)
            {
                view.HideStill();
            }
            return Observable.ReturnUnit();
        }

        /// <summary>背景画像を外す</summary>
        public void CancelBgImage()
        {
            if (view != null)
            {
                view.CancelBgImage();
            }
        }

        /// <summary>2Dの立ち絵を隠す</summary>
        public void Hide2dChara()
        {
            if (view != null)
            {
                view.Hide2dChara();
            }
        }

        /// <summary>シナリオのUIを隠す。次のメッセージで戻る</summary>
        public void HideWindow()
        {
            if (view != null)
            {
                view.Hide();
            }
        }

        /// <summary>
        /// ダンスバトルを予約する。再生はこの行で止まり、DanceBattle の結果で終わる
        /// </summary>
        public IObservable<Unit> DanceBattle(int winTeam, CharaId playerKillerTrickChara, CharaId rivalKillerTrickChara)
        {
            // Read when the line executes, so resumeIndex is the index of the battle line itself.
            int resumeIndex = currentIndex;
            // Reads Scenario/DanceBattle/<scenarioId>, falling back to Resources. If both are
            // missing the stream ends empty, danceBattleData stays null and playback continues.
            return AssetLoader.LoadAsObservable<TextAsset>(string.Format(danceBattlePathFormat, scenarioId))
                .Catch((AssetBundleException ex) => Observable.Return(Resources.Load<TextAsset>(string.Format(danceBattlePathFormat, scenarioId))).Where(text => text != null))
                .Do(text =>
                {
                    // The same text is parsed twice, as the battle settings and as the player's
                    // killer trick list. data.Initialize runs first because the deck lookup for
                    // each killer trick's attribute uses data.PlayerTeamDeck.
                    var data = JsonUtility.FromJson<DanceBattleData>(text.text);
                    data.Initialize();
                    // The deck's killer tricks, which the battle file lists (a menu deck registers them from the character master).
                    foreach (var kt in JsonUtility.FromJson<StoryPlayerKillerTrickList>(text.text).KillerTricks) KillerTrickMaster.SetPlayerKillerTrick((CommonEnums.CharacterID)kt.CharacterID, new DancerKillerTrick(kt.KillerTrickID, kt.KillerTrickName, kt.IsLong, kt.IsTrio, data.PlayerTeamDeck.Actors[data.PlayerTeamDeck.GetCharacterIndex((CommonEnums.CharacterID)kt.CharacterID)].CardData.Attribute));
                    // Without scene data the battle carries no reward.
                    var reward = sceneData != null ? sceneData.Reward : null;
                    danceBattleData = new StoryDanceBattleData(data, scenarioId, resumeIndex, reward,
                        winTeam, (int)playerKillerTrickChara, (int)rivalKillerTrickChara);
                })
                .AsUnitObservable();
        }

        private bool HasActor(CharaId charaId)
        {
            // False when the 3D view is missing or has no actor for this character; most character
            // calls check this first.
            return scenario3d != null && scenario3d.GetActor(charaId) != null;
        }
        #endregion

        #region 行を処理に変える
        /// <summary>シナリオデータの1行からコマンドを作る</summary>
        private ScenarioCommand CreateCommand(ScenarioData.Param param)
        {
            // Each case reads its arguments by position, with a default for empty or unparsable
            // text. Example: a ChangeFace row with only argument 0 = 3 gives faceId 1, duration
            // 0.3 and delay 0.
            var commandId = (CommandId)param.Command;
            ScenarioCommand command;
            switch (commandId)
            {
                case CommandId.FadeIn:
                    command = new FadeIn { duration = ArgFloat(param, 0, 0.5f), color = ArgColor(param, 1, Color.white), noWait = ArgBool(param, 2) };
                    break;
                case CommandId.FadeOut:
                    command = new FadeOut { duration = ArgFloat(param, 0, 0.5f), color = ArgColor(param, 1, Color.white), noWait = ArgBool(param, 2) };
                    break;
                case CommandId.ChangeFace:
                    command = new ChangeFace { charaId = (CharaId)ArgInt(param, 0), faceId = ArgInt(param, 1, 1), duration = ArgFloat(param, 2, 0.3f), delay = ArgFloat(param, 3) };
                    break;
                case CommandId.HideChara:
                    command = new HideChara { charaId = (CharaId)ArgInt(param, 0) };
                    break;
                case CommandId.LoadChara:
                    command = new LoadChara { charaId = (CharaId)ArgInt(param, 0) };
                    break;
                case CommandId.LookAt:
                    command = new LookAt { charaId = (CharaId)ArgInt(param, 0), target = (LookAtTarget)ArgInt(param, 1, (int)LookAtTarget.Front), delay = ArgFloat(param, 2), eyeOnly = ArgBool(param, 3), responsiveness = ArgFloat(param, 4, 5f) };
                    break;
                case CommandId.CameraZoom:
                    command = new CameraZoom { charaId = (CameraTarget)ArgInt(param, 0), charaId2 = (CameraTarget)ArgInt(param, 1), duration = ArgFloat(param, 2), scale = ArgFloat(param, 3, 1f), ease = ArgEase(param, 4, Ease.InOutCubic) };
                    break;
                case CommandId.CameraReset:
                    command = new CameraReset { duration = ArgFloat(param, 0), ease = ArgEase(param, 1, Ease.InOutCubic) };
                    break;
                case CommandId.Filter:
                    // A row with no filter argument applies sepia.
                    command = new Filter { filterType = (Filter.FilterType)ArgInt(param, 0, (int)Scenario.Filter.FilterType.Sepia) };
                    break;
                case CommandId.FilterCancel:
                    command = new FilterCancel();
                    break;
                case CommandId.HideBgImage:
                    command = new HideBgImage();
                    break;
                case CommandId.HideStill:
                    command = new HideStill();
                    break;
                case CommandId.HideChara2d:
                    command = new HideChara2d();
                    break;
                case CommandId.HideWindow:
                    command = new HideWindow();
                    break;
                case CommandId.DanceBattle:
                    command = new DanceBattle { winTeam = ArgInt(param, 0), playerKillerTrickChara = (CharaId)ArgInt(param, 1), rivalKillerTrickChara = (CharaId)ArgInt(param, 2) };
                    break;
                default:
                    command = CreateActionCommand(commandId, param);
                    break;
            }

            // Set after construction for every command, including those built by
            // CreateActionCommand.
            command.commandId = commandId;
            command.postCommand = (PostCommand)param.Post;
            command.runType = (RunType)param.Run;
            return command;
        }

        /// <summary>専用のクラスを持たないコマンドをこのプレイヤーの処理で作る</summary>
        private ScenarioCommand CreateActionCommand(CommandId commandId, ScenarioData.Param param)
        {
            // arg0 is read once and captured by the lambdas; the other arguments are parsed again
            // on every run.
            string arg0 = param.GetArg(0);
            switch (commandId)
            {
                // サウンド
                case CommandId.PlayBgm:
                    // PlayBgm has neither key nor fast-forward action, so every PlayBgm in a
                    // skipped range is started again in order. The handle is kept for PitchBgm.
                    return new ActionCommand(p => { bgmPlayInfo = SoundManager.PlayBgm(arg0, fadeTime: ArgFloat(param, 1)); return Observable.ReturnUnit(); });
                case CommandId.PlaySe:
                    // Sound effects and part voices stay silent when fast-forwarded.
                    return new ActionCommand(p => { sePlayInfo = SoundManager.PlaySe(arg0); return Observable.ReturnUnit(); }, p => Observable.ReturnUnit());
                case CommandId.PartVoice:
                    // The previous voice is stopped first, so only one voice handle is tracked.
                    return new ActionCommand(p => { StopVoice(); voicePlayInfo = SoundManager.PlayVoice(arg0); return Observable.ReturnUnit(); }, p => Observable.ReturnUnit());
                case CommandId.PlayEnv:
                    return new ActionCommand(p => { envPlayInfo = SoundManager.PlayEnv(arg0, fadeTime: ArgFloat(param, 1)); return Observable.ReturnUnit(); });
                case CommandId.VolumeBgm:
                    return VolumeCommand(SoundCategory.BGM, param);
                case CommandId.VolumeSe:
                    return VolumeCommand(SoundCategory.SE, param);
                case CommandId.VolumeEnv:
                    return VolumeCommand(SoundCategory.ENV, param);
                case CommandId.PitchBgm:
                    // Pitch changes need a handle from an earlier PlayBgm or PlayEnv; before one,
                    // they do nothing.
                    return new ActionCommand(p => { if (bgmPlayInfo != null) SoundManager.SetPitch(bgmPlayInfo, ArgFloat(param, 0), ArgFloat(param, 1)); return Observable.ReturnUnit(); });
                case CommandId.PitchEnv:
                    return new ActionCommand(p => { if (envPlayInfo != null) SoundManager.SetPitch(envPlayInfo, ArgFloat(param, 0), ArgFloat(param, 1)); return Observable.ReturnUnit(); });
                case CommandId.WaitSe:
                    // Completes on the first frame where the last SE has stopped or none was
                    // played; fast-forward does not wait.
                    return new ActionCommand(p => Observable.EveryUpdate().Where(_ => sePlayInfo == null || !SoundManager.IsPlaying(sePlayInfo)).First().AsUnitObservable(), p => Observable.ReturnUnit());

                // 背景・静止画
                case CommandId.SetBgImage:
                    // These background, still and 2D character lines carry keys, so a skipped
                    // range applies only the last of each.
                    return new ActionCommand(p => view != null ? view.SetBgImage(arg0) : Observable.ReturnUnit(), null, "SetBgImage");
                case CommandId.SetBgColor:
                    return new ActionCommand(p => { if (view != null) view.SetBgColor(ArgColor(param, 0, Color.black)); return Observable.ReturnUnit(); }, null, "SetBgColor");
                case CommandId.ShowStill:
                    return new ActionCommand(p =>
                    {
                        if (view != null) view.ShowStill(arg0);
                        // The still is also recorded with StoryManager when fast-forwarded,
                        // because a null fast-forward re-runs Execute.
                        StoryManager.Instance.AddStill(arg0);
                        return Observable.ReturnUnit();
                    }, null, "ShowStill");

                // キャラクター
                case CommandId.SetChara:
                    // Defaults are position 1 in layout 0, costume 1 and no pose. SetChara has no
                    // key, so every SetChara in a skipped range runs.
                    return new ActionCommand(p => HasScenario3d()
                        ? scenario3d.SetChara((CharaId)ArgInt(param, 0), CharaPosition(ArgInt(param, 1, 1), ArgInt(param, 4)), ArgInt(param, 2, 1), NullIfEmpty(param.GetArg(3)))
                        : Observable.ReturnUnit());
                case CommandId.ShowChara:
                    return new ActionCommand(p => { if (HasActor((CharaId)ArgInt(param, 0))) scenario3d.ShowChara((CharaId)ArgInt(param, 0)); return Observable.ReturnUnit(); });
                case CommandId.PoseChara:
                    // Fast-forward applies the pose with zero fade and delay. The key includes
                    // argument 0, the character, so the last pose per character wins.
                    return new ActionCommand(
                        p => HasActor((CharaId)ArgInt(param, 0)) ? scenario3d.PoseChara((CharaId)ArgInt(param, 0), param.GetArg(1), ArgFloat(param, 2, 0.5f), ArgFloat(param, 3)) : Observable.ReturnUnit(),
                        p => HasActor((CharaId)ArgInt(param, 0)) ? scenario3d.PoseChara((CharaId)ArgInt(param, 0), param.GetArg(1), 0f, 0f) : Observable.ReturnUnit(),
                        "PoseChara-" + arg0);
                case CommandId.RotateChara:
                    // Fast-forward keeps the angle in argument 1 and drops the duration and delay;
                    // the key is per character, as for PoseChara.
                    return new ActionCommand(
                        p => HasActor((CharaId)ArgInt(param, 0)) ? scenario3d.RotateChara((CharaId)ArgInt(param, 0), ArgFloat(param, 1), ArgFloat(param, 2), ArgFloat(param, 3)) : Observable.ReturnUnit(),
                        p => HasActor((CharaId)ArgInt(param, 0)) ? scenario3d.RotateChara((CharaId)ArgInt(param, 0), ArgFloat(param, 1), 0f, 0f) : Observable.ReturnUnit(),
                        "RotateChara-" + arg0);
                case CommandId.StoreChara:
                    return new ActionCommand(p => { StoreChara((CharaId)ArgInt(param, 0)); return Observable.ReturnUnit(); });
                case CommandId.ShowChara2d:
                    // The key holds no character id, so only the last 2D character line in a range
                    // runs.
                    return new ActionCommand(p => { if (view != null) view.Show2dChara((CharaId)ArgInt(param, 0), ArgInt(param, 1, 1)); return Observable.ReturnUnit(); }, null, "Chara2d");

                // メッセージ・画面
                case CommandId.ShowMessage:
                    // A fast-forwarded message is only added to the log, so skipped text still
                    // appears in GetLogList.
                    return new ActionCommand(
                        p => ShowMessage(arg0, param.GetArg(1), param.GetArg(2), ArgInt(param, 3)),
                        p => { logList.Add(new MessageLogData(arg0, param.GetArg(1), param.GetArg(2))); return Observable.ReturnUnit(); });
                case CommandId.ShakeWindow:
                    return new ActionCommand(p => { if (view != null) view.ShakeWindow(ArgFloat(param, 0, 0.5f)); return Observable.ReturnUnit(); }, p => Observable.ReturnUnit());
                case CommandId.ShakeCamera:
                    // Shakes are dropped when fast-forwarded.
                    return new ActionCommand(p => ShakeCamera(ArgInt(param, 0, 1), ArgFloat(param, 1, 0.5f)), p => Observable.ReturnUnit());
                case CommandId.ShowWindow:
                    return new ActionCommand(p => { if (view != null) view.Display(); return Observable.ReturnUnit(); });

                // チュートリアル（入力を伴うので飛ばさない。済んだ入力は早送りで何もしない）
                case CommandId.TutorialNameInput:
                    return new ActionCommand(p => DontDestroy<Tutorial.TutorialManager>.Instance.NameInput(), p => Observable.ReturnUnit());
                case CommandId.TutorialNaviDialog:
                    return new ActionCommand(p => DontDestroy<Tutorial.TutorialManager>.Instance.NaviDialog(arg0, ArgBool(param, 1, true)));
                case CommandId.TutorialConfirmDialog:
                    return new ActionCommand(p => DontDestroy<Tutorial.TutorialManager>.Instance.ConfirmDialog(arg0, param.GetArg(1), param.GetArg(2), NullIfEmpty(param.GetArg(3))));
                case CommandId.TutorialTeamSelect:
                    return new ActionCommand(p => DontDestroy<Tutorial.TutorialManager>.Instance.TeamSelect(), p => Observable.ReturnUnit());
                case CommandId.TutorialFocusUI:
                    return new ActionCommand(p => DontDestroy<Tutorial.TutorialManager>.Instance.FocusUI(new[] { arg0, NullIfEmpty(param.GetArg(1)) }, ArgBool(param, 2, true)));
                case CommandId.TutorialCheckPoint:
                    // UpdateProgress also runs on fast-forward, since no separate action is given.
                    return new ActionCommand(p => DontDestroy<Tutorial.TutorialManager>.Instance.UpdateProgress(ArgInt(param, 0)));

                // 待機・区切り
                case CommandId.Wait:
                    // The delay is in seconds and is dropped when fast-forwarded.
                    return new ActionCommand(p => Observable.Timer(TimeSpan.FromSeconds(ArgFloat(param, 0))).AsUnitObservable(), p => Observable.ReturnUnit());
                case CommandId.Separator:
                    // Does nothing when run; NextSeparator uses it to mark where a skip ends.
                    return new ActionCommand(p => Observable.ReturnUnit());

                default:
                    // Unknown commands are logged and become lines that complete at once, so the
                    // scenario keeps going.
                    Debug.LogWarning("ScenarioPlayer: unknown command " + param.Command);
                    return new ActionCommand(p => Observable.ReturnUnit());
            }
        }

        private ScenarioCommand VolumeCommand(SoundCategory category, ScenarioData.Param param)
        {
            // Argument 0 is the volume (default 1) and argument 1 the fade time; fast-forward sets
            // the volume without a fade. The key is per category, so only the last BGM, SE or ENV
            // volume in a skipped range applies.
            return new ActionCommand(
                p => { SoundManager.SetVolume(category, ArgFloat(param, 0, 1f), ArgFloat(param, 1)); return Observable.ReturnUnit(); },
                p => { SoundManager.SetVolume(category, ArgFloat(param, 0, 1f)); return Observable.ReturnUnit(); },
                "Volume-" + category);
        }

        /// <summary>
        /// メッセージを表示してログに残す。slot 0 は通常のウィンドウ、それ以外は画面下部
        /// </summary>
        private IObservable<Unit> ShowMessage(string charaName, string message, string voiceLabel, int slot)
        {
            // Logged before display, so the log also holds messages shown without a view.
            logList.Add(new MessageLogData(charaName, message, voiceLabel));

            if (view != null)
            {
                view.Display();
                // Slot 0 uses the message area with a name plate only when a name is given; any
                // other slot shows the hashira instead.
                if (slot == 0)
                {
                    view.HideHashira();
                    view.ShowMessageArea();
                    if (string.IsNullOrEmpty(charaName))
                    {
                        view.HideNamePlate();
                    }
                    else
                    {
                        view.ShowNamePlate();
                        view.SetCharaName(charaName);
                    }
                }
                else
                {
                    view.ShowHashira();
                }
            }

            // Falls back to the 2D view when no other message view is set.
            if (MessageView != null)
            {
                MessageView.ShowMessage(message, slot);
            }

            // The previous voice is always stopped, so a message without a label silences the last
            // one.
            StopVoice();
            if (!string.IsNullOrEmpty(voiceLabel))
            {
                voicePlayInfo = SoundManager.PlayVoice(voiceLabel);
            }
            // Returns at once; waiting for the reader comes from the line's WaitTap post command.
            return Observable.ReturnUnit();
        }

        private IObservable<Unit> ShakeCamera(int magnitude, float duration)
        {
            // The 3D camera and the 2D background shake together, and the line ends when both have
            // finished.
            var streams = new List<IObservable<Unit>>();
            if (scenario3d != null)
            {
                streams.Add(scenario3d.ShakeCamera(magnitude, duration));
            }
            if (view != null)
            {
                streams.Add(view.ShakeBackground(magnitude, duration));
            }
            return streams.WhenAll();
        }

        /// <summary>立ち位置（1始まり）。layout は立ち位置の組の番号</summary>
        private Vector3 CharaPosition(int pos, int layout)
        {
            // Example: pos 2 with layout 0 returns charaPositions[0].list[1]. Pos 0, a pos past
            // the list, or a layout out of range returns Vector3.zero.
            if (charaPositionData == null || layout < 0 || layout >= charaPositionData.charaPositions.Count)
            {
                return Vector3.zero;
            }

            var list = charaPositionData.charaPositions[layout].list;
            return (list != null && 0 < pos && pos <= list.Count) ? list[pos - 1] : Vector3.zero;
        }

        private bool HasScenario3d()
        {
            return scenario3d != null;
        }

        private bool IsVoicePlaying()
        {
            // False once StopVoice has cleared the handle, even while the sound is still fading
            // out.
            return voicePlayInfo != null && SoundManager.IsPlaying(voicePlayInfo);
        }

        private void StopVoice()
        {
            if (voicePlayInfo != null)
            {
                // The handle is cleared so IsVoicePlaying and a second StopVoice see no voice.
                SoundManager.Stop(voicePlayInfo);
                voicePlayInfo = null;
            }
        }

        private static string NullIfEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private static int ArgInt(ScenarioData.Param param, int index, int defaultValue = 0)
        {
            int value;
            // Invariant culture keeps parsing the same on every device locale; empty or unparsable
            // text gives the default.
            return int.TryParse(param.GetArg(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static float ArgFloat(ScenarioData.Param param, int index, float defaultValue = 0f)
        {
            float value;
            // Invariant culture means "0.5" parses as 0.5 even where the locale uses a comma for
            // decimals.
            return float.TryParse(param.GetArg(index), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>"1" / "true" が真</summary>
        private static bool ArgBool(ScenarioData.Param param, int index, bool defaultValue = false)
        {
            string arg = param.GetArg(index);
            if (string.IsNullOrEmpty(arg))
            {
                return defaultValue;
            }
            // Example: "1", "true" and "TRUE" give true, while "0" or "yes" give false; only an
            // empty argument uses the default.
            return arg == "1" || string.Equals(arg, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>名前か番号</summary>
        private static Ease ArgEase(ScenarioData.Param param, int index, Ease defaultValue)
        {
            string arg = param.GetArg(index);
            try
            {
                // Enum.Parse takes a case-insensitive name or a number, and any text it rejects
                // falls back to the default.
                return string.IsNullOrEmpty(arg) ? defaultValue : (Ease)Enum.Parse(typeof(Ease), arg, true);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        /// <summary>"r,g,b" か "r,g,b,a"（0～1）</summary>
        private static Color ArgColor(ScenarioData.Param param, int index, Color defaultValue)
        {
            // Fewer than three comma-separated parts gives the default.
            string[] values = param.GetArg(index).Split(',');
            if (values.Length < 3)
            {
                return defaultValue;
            }

            var rgba = new float[] { 0f, 0f, 0f, 1f };
            // Example: "1,0.5,0" gives (1, 0.5, 0, 1) and "1,0,0,0.5" gives alpha 0.5. Parts after
            // the fourth are ignored, and any part that does not parse gives the default.
            for (int i = 0; i < values.Length && i < 4; i++)
            {
                if (!float.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out rgba[i]))
                {
                    return defaultValue;
                }
            }
            return new Color(rgba[0], rgba[1], rgba[2], rgba[3]);
        }
        #endregion

        /// <summary>
        /// 専用のクラスを持たないコマンド。実行と早送りの処理、スキップ時のキーを持つ
        /// </summary>
        private class ActionCommand : ScenarioCommand
        {
            private readonly Func<ScenarioPlayer, IObservable<Unit>> execute;
            private readonly Func<ScenarioPlayer, IObservable<Unit>> fastForward;
            private readonly string key;

            /// <param name="execute">実行</param>
            /// <param name="fastForward">早送り。null なら実行と同じ</param>
            /// <param name="key">同じ列のキー。null なら他と比べない</param>
            public ActionCommand(Func<ScenarioPlayer, IObservable<Unit>> execute, Func<ScenarioPlayer, IObservable<Unit>> fastForward = null, string key = null)
            {
                this.execute = execute;
                this.fastForward = fastForward;
                this.key = key;
            }

            public override IObservable<Unit> Execute(ScenarioPlayer player)
            {
                return execute(player);
            }

            public override IObservable<Unit> FastForward(ScenarioPlayer player)
            {
                // A null fast-forward runs Execute again, so the line reaches the same end state.
                return fastForward != null ? fastForward(player) : execute(player);
            }

            public override string MakeKey()
            {
                // A null key means FastForwardRange never drops this line in favour of a later
                // one.
                return key;
            }
        }
    }
}

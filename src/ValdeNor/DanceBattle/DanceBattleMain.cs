/*
 * Runs one dance battle scene from loading to leaving. Init sets global input and sound state and
 * takes the battle data from the scene data. It then waits until loading is idle before adding the
 * field scene, and once that scene is in, StartDanceBattle enters Ready. ChangeState sets the
 * static CurrentState and runs the handler stored for it in stateActionList, so play passes
 * through Ready, OpeningDemo, Dance, the killer-trick states and EndingDemo by way of these
 * handlers and their timers. While dancing, ElapsedTimeRP follows the music position and is the
 * clock that trick timers, camera switching and cutscene sync read. Losing focus or pausing the
 * app opens a dialog and pauses sound and actors, a state change made meanwhile is held until
 * resume, and OnDestroy resets the static and global values the scene changed.
 */
using ValdeNor.Cutscene;
using ValdeNor.DanceBattle.KillerTrick;
using ValdeNor.DanceBattle.Note;
using ValdeNor.DanceBattle.Score;
using ValdeNor.Menu;
using ValdeNor.SaveData;
using SceneManage.Scene;
using System;
using System.Collections.Generic;
using System.Linq;
using Game.UIUtility;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using CRI.Adx2;
using Game.Require;
using Require = Game.Require;
using SceneManage;
using VELBEVEX.AssetBundle;
using ValdeNor.Common;
using ValdeNor.Team;
using ValdeNor.LocalizeText;
using ValdeNor.Story;
using ValdeNor.User;
using ValdeNor.UI;
using static ValdeNor.UI.AutoModeConfig;
using ValdeNor.Tutorial;
using System.Text.RegularExpressions;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// ダンスバトルのメインクラス
    /// </summary>
    public partial class DanceBattleMain : SceneManage.Scene.BaseScene
    {
        /// <summary>シーンのデータ</summary>
        [SerializeField]
        private DanceBattleData stageData = null;
        public DanceBattleData StageData => stageData;

        /// <summary>リズムゲームの管理者</summary>
        [SerializeField]
        private RhythmGameManager rhythmGameManager;

        [SerializeField]
        private CutScenePlayerController playerController;

        [SerializeField]
        private FadeUI screenFade;

        [SerializeField]
        private Button pauseButton;

        [SerializeField]
        private Image timeCount;

        [SerializeField]
        private Sprite[] timeSprites;

        /// <summary>
        /// Furthest music position read from the sound manager so far. It stays 0 until playback
        /// reports a position, and the focus and pause handlers ignore app events while it is 0.
        /// </summary>
        private float soundTime;

        /// <summary>
        /// True while the resume countdown runs. Clearing it before the countdown completes stops
        /// that countdown from calling OnResume.
        /// </summary>
        private bool isPauseCountDown;

        /// <summary>
        /// Voice cue name for the damage line. For character 12 and variant 4 it formats to
        /// VO_BATTLE_ATKDAM_C012_004, because each D3 specifier pads its number to three digits.
        /// </summary>
        private const string takeDamageFormat = "VO_BATTLE_ATKDAM_C{0:D3}_{1:D3}";

        private string countDownSE = "SE_DANCE_KILLER_COUNTDOWN";

        /// <summary>
        /// Filled on first use through DanceSaveData and dropped in OnDestroy, so each scene
        /// instance reads the save file at most once.
        /// </summary>
        private ValdeNor.SaveData.PlayDanceSaveData danceSaveData;
        public ValdeNor.SaveData.PlayDanceSaveData DanceSaveData
        {
            get
            {
                if(danceSaveData == null)
                {
                    danceSaveData = VELBEVEX.JsonSaveData<PlayDanceSaveData>.Load();
                }
                return danceSaveData;
            }
        }

        /// <summary>ゲームが開始されたかどうか</summary>
        private BoolReactiveProperty isStartRP = new BoolReactiveProperty(false);
        public BoolReactiveProperty IsStartRP => isStartRP;

        /// <summary>経過時間</summary>
        private FloatReactiveProperty elapsedTimeRP = new FloatReactiveProperty(0);
        public FloatReactiveProperty ElapsedTimeRP => elapsedTimeRP;

        /// <summary>
        /// Dance clock read by trick timers, camera switching and cutscene sync. It moves only
        /// while the music sync loop in OnDance runs, so it stands still while IsPause is set.
        /// </summary>
        public float ElapsedTime => elapsedTimeRP.Value;

        /// <summary>
        /// Set from the dance cutscene's MaxTime when the dance starts. The sync loop stops once
        /// ElapsedTime reaches it, and OnEnding pins ElapsedTime to it.
        /// </summary>
        public float LimitTime { get; private set; }

        /// <summary>カメラ切り替え開始する時間 変更#TASK 3596</summary>
        [SerializeField]
        private int cameraChangeSec = 15;

        /// <summary>
        /// Bounds for the integer Random.Range, whose upper bound is exclusive, so with 10 and 20
        /// each camera delay is 10 to 19 seconds.
        /// </summary>
        [SerializeField]
        private int cameraChangeMinSec = 10;

        [SerializeField]
        private int cameraChangeMaxSec = 20;

        /// <summary>
        /// Seconds before LimitTime after which no new camera switch is registered. With LimitTime
        /// 120, the last registration can happen before ElapsedTime 110.
        /// </summary>
        [SerializeField]
        private int limitChangeCameraTarget = 10;

        /// <summary>
        /// Length of the resume countdown in seconds, with one sprite of timeSprites shown per
        /// second; timeSprites needs at least this many entries.
        /// </summary>
        [SerializeField]
        private int pauseTime = 3;

        /// <summary> キラートリックのインターバル時間 </summary>
        private int killerTrickInterval = 5;

        /// <summary>
        /// Music master ID written into the result data. The default is kept unless the scene came
        /// from the works selection.
        /// </summary>
        private int masterID = 1;

        /// <summary>ダンスの得点</summary>
        public ScoreData Score => rhythmGameManager.GetResultData();

        public TeamID TargetTeamID => playerController.TargetTeamID;

        /// <summary>
        /// ステートの2重登録防止用Dictionary
        /// </summary>
        private Dictionary<DanceBattleState, Action> stateActionList = new Dictionary<DanceBattleState, Action>(7);

        /// <summary>ダンス中専用ステート</summary>
        public static DanceBattleState CurrentState { get; private set; }

        /// <summary>キラートリック情報 自分</summary>
        private KillerTrickGenerateData killerTrick = new KillerTrickGenerateData();
        public KillerTrickGenerateData KillerTrick => killerTrick;

        /// <summary>キラートリック情報 ライバル</summary>
        private KillerTrickGenerateData rivalKillerTrick = new KillerTrickGenerateData();
        public KillerTrickGenerateData RivalKillerTrick => rivalKillerTrick;

        /// <summary>
        /// Player killer tricks recorded for the result screen. Init fills it with placeholders
        /// whose ID is -1, CachedUseKillerTrick overwrites the first placeholder or appends, and
        /// TransitResult keeps only entries with an ID above 0.
        /// </summary>
        public List<UseKillerTrick> useKillerTrickList = new List<UseKillerTrick>(3);

        /// <summary>音楽が一時停止されているかどうか</summary>
        public bool IsPause { get; set; }

        /// <summary>
        /// Voice of the last killer trick, set from outside. PlayVoiceForKillerTrickEnd waits for
        /// this playback to be gone before it plays the damage line, then clears it.
        /// </summary>
        public static CRI.Adx2.PlayInfo LastKillerTrickVoice { private get; set; }

        private CRI.Adx2.PlayInfo musicInfo = null;
        public CRI.Adx2.PlayInfo MusicInfo => musicInfo;

        public RhythmGameManager RhythmGameManager => rhythmGameManager;

        /// <summary> 得点倍率状況 </summary>
        public float ScoreRateCondition => rhythmGameManager.ScoreRateCondition;

        public FieldAttribute CurrentAttribute => rhythmGameManager.CurrentAttribute;

        /// <summary>
        /// Chooses how AfterBookingKillerTrick scores two overlapping tricks. When true, both
        /// scores are added together once neither trick is still showing.
        /// </summary>
        public bool IsEndSameTiming { get; set; }

        /// <summary>
        /// These predicates read only the static CurrentState, so any component can query the
        /// battle phase without a reference to this scene.
        /// </summary>
        public static bool IsDancing => CurrentState == DanceBattleState.Dance;
        public static bool IsAnyKillerTrick => 
            CurrentState == DanceBattleState.PlayerKillerTrick || CurrentState == DanceBattleState.RivalKillerTrick || CurrentState == DanceBattleState.BookingKillerTrick;
        public static bool IsPlayerKillerTrick =>
            CurrentState == DanceBattleState.PlayerKillerTrick || CurrentState == DanceBattleState.BookingKillerTrick;
        /// <summary>
        /// Also covers AfterBookingRivalKillerTrick, the state entered when the rival's booked
        /// trick has ended while the player's is still showing.
        /// </summary>
        public static bool IsPlayerKillerTrickPrepareOrDoing =>
            CurrentState == DanceBattleState.PlayerKillerTrickPrepare ||
            CurrentState == DanceBattleState.BookingPlayerKillerTrickPrepare || CurrentState == DanceBattleState.BookingRivalKillerTrickPrepare ||
            CurrentState == DanceBattleState.AfterBookingRivalKillerTrick ||
            IsPlayerKillerTrick;
        public static bool IsRivalKillerTrick =>
            CurrentState == DanceBattleState.RivalKillerTrick || CurrentState == DanceBattleState.BookingKillerTrick;
        public static bool IsRivalKillerTrickPrepareOrDoing =>
            CurrentState == DanceBattleState.RivalKillerTrickPrepare ||
            CurrentState == DanceBattleState.BookingPlayerKillerTrickPrepare || CurrentState == DanceBattleState.BookingRivalKillerTrickPrepare ||
            CurrentState == DanceBattleState.AfterBookingPlayerKillerTrick ||
            IsRivalKillerTrick;
        public static bool IsBookingKillerTrickPrepare =>
            CurrentState == DanceBattleState.BookingPlayerKillerTrickPrepare || CurrentState == DanceBattleState.BookingRivalKillerTrickPrepare;

        /// <summary>
        /// Held true for killerTrickInterval seconds after PlayVoiceForKillerTrickEnd plays a
        /// damage voice.
        /// </summary>
        public static bool IsKillerTrickInterval { get; private set; } = false;

        /// <summary>
        /// Both flags are set in OnBookingKillerTrickPrepare and cleared as each side's trick ends.
        /// AfterBookingKillerTrick picks the next state from which of them are still true.
        /// </summary>
        public bool IsShowPlayerKillerTrick { get; private set; } = false;
        public bool IsShowRivalKillerTrick { get; private set; } = false;

        /// <summary>
        /// Gate for the camera switch registration in OnChangeCameraTarget. It is cleared when a
        /// check is registered and set again by that check, either right away or after a random
        /// delay.
        /// </summary>
        public bool IsChangeTarget = true;

        /// <summary>
        /// Seconds of dance clock that the rival trick takes when no rival cutscene plays. The long
        /// value is used when the rival trick's IsLong is set.
        /// </summary>
        private float dummyRivalKillerTrickSecs = 5;
        private float dummyRivalKillerTrickLongSecs = 10;

        /// <summary>
        /// Static auto-play switches, all true outside auto play. SetAutoPlayConfig loads them from
        /// the save data, and OnDestroy resets them because they outlive the scene.
        /// </summary>
        public static bool ShowUI { get; private set; } = false;
        public static bool UseKillerTrick { get; private set; } = false;
        public static bool ShowRival { get; private set; } = false;

        public bool FromStory => fromStory;
        private bool fromStory = false;

        /// <summary>
        /// Winning team from the story data. It stays -1 unless the battle was opened from a story.
        /// </summary>
        public int ForceWinTeamID { get; private set; } = -1;

        public ForceKillerTrickData PlayerForceKillerTrickData { get; private set; } = null;

        public ForceKillerTrickData RivalForceKillerTrickData { get; private set; } = null;

        public bool IsForcePlayerKillerTrick => FromStory && PlayerForceKillerTrickData != null;
        public bool IsForceRivalKillerTrick => FromStory && RivalForceKillerTrickData != null;

        private StoryDanceBattleData storyDanceBattleData = null;

        /// <summary>
        /// Set by OnPause and cleared by OnResume. While it is set, ChangeState stores a state's
        /// handler instead of running it, and OnPause returns at once.
        /// </summary>
        private bool paused = false;

        public void SetAddValues(int[] values) => rhythmGameManager.AddValues = values;

        public void ShowIcons(bool defaultShow) => rhythmGameManager.ShowPlayerIcons(defaultShow);

        public void SetRivalKillerTrick() => rhythmGameManager.SetRivalKillerTrick();
        public void SetPlayerKillerTrick() => rhythmGameManager.SetPlayerKillerTrick();

        /// <summary>
        /// When true, ChangeState drops a request to enter RivalKillerTrick and CurrentState stays
        /// as it was.
        /// </summary>
        public bool ForbiddenRivalKillerTrick { get; set; }

        public void SetDanceTime(float time)
        {
            // Moves the clock, the last seen music position and the music together. Without
            // resetting soundTime, a backward seek would leave soundTime ahead, and the sync loop
            // would only add frame time until the music passed the old position.
            elapsedTimeRP.Value = time;
            soundTime = time;
            SoundManager.SetTime(musicInfo, time);
        }

        public void ResetNotesSheet()
        {
            // Rewinds both player and rival note cursors to index 0 and clears the drawn note
            // trails.
            rhythmGameManager.PlayerCurrentNoteIndex = 0;
            rhythmGameManager.RivalCurrentNoteIndex = 0;
            rhythmGameManager.ResetNoteTrail();
        }

        public void ResetScore() => rhythmGameManager.ResetScore();
        public void ResetCombo() => rhythmGameManager.ResetCombo();

        public void ResetBpmUI() => rhythmGameManager.ResetBpmUI();

        public void ResetFieldAttribute() => rhythmGameManager.ResetFieldAttribute();

        /// <summary>
        /// Created at the end of Init as a ReplaySubject, so a late subscriber still receives every
        /// state emitted before it subscribed.
        /// </summary>
        private ReplaySubject<DanceBattleState> danceStateObserver = null;

        /// <summary>ダンス中ステートのObservableが欲しい時に購読している人がきを取るためのAPI</summary>
        /// <returns>ダンス中ステートのObservable</returns>
        public IObservable<DanceBattleState> DanceStateAsObservable()
        {
            // Init must have run first, because before that the subject is null.
            return danceStateObserver.AsObservable();
        }

        private CutscenePlayer opening = null;
        private CutscenePlayer ending = null;

        /// <summary>オープニングを一時停止する</summary>
        public void PauseOpening()
        {
            // Hides the player trick display while the opening is paused; ResumeOpening shows it
            // again.
            playerController.ShowPlayerKillerTrick(false);
            opening.Pause();
        }

        /// <summary>オープニングを再開する</summary>
        public void ResumeOpening()
        {
            opening.Resume();
            // The one-shot timer emits once and then completes, so the display is shown again
            // once, 0.5 seconds after the opening resumes.
            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
                    // 非アクティブにした後にもう一度アクティブにしようとすると、フリーズする事があるので、少し間を開けるのもいいかもしれない
                },
                () => {
                    playerController.ShowPlayerKillerTrick(true);
                }
            );
        }

        /// <summary>エンディングを一時停止する</summary>
        public void PauseEnding()
        {
            ending.Pause();
        }

        /// <summary>エンディングを再開する</summary>
        public void ResumeEnding()
        {
            ending.Resume();
        }

        public void OnSelectKillerTrickPartner()
        {
            // Guards against calls made before Init creates the subject. SelectPartnerTimeUp emits
            // the same state without this guard.
            if (danceStateObserver != null)
                danceStateObserver.OnNext(DanceBattleState.PlayerKillerTrick);
        }

        public void ChangeCameraTarget(TeamID teamID)
        {
            playerController.ChangeCameraTarget(teamID);
        }

        public void ClearForceIDList()
        {
            rhythmGameManager.ClearPlayerForceIDList();
            rhythmGameManager.ClearRivalForceIDList();
        }

        /// <summary>
        /// Order matters here. The scene data decides stageData before sound, auto-play and the
        /// actors read it. The state subject is created after the loading watcher is set up, and
        /// that watcher only fires on a later frame.
        /// </summary>
        public override void Init(Action initEndEvent = null)
        {
            // Screen sleep, multi-touch and the static flags set here are global, and OnDestroy
            // puts them back.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Clears whatever an earlier battle left in the utility before registering this scene
            // as the current one.
            DanceBattleUtility.Release();
            DanceBattleUtility.DanceBattle = this;

            // ダンス系のシーンだけタッチ複数指判定を有効にする
            Input.multiTouchEnabled = true;

            // ダンスバトルの開始前の状態にする
            CurrentState = DanceBattleState.Prepare;

            // もしBGMが流れていたら停止する
            StopBGM();

            // Must run before InitSoundData and SetAutoPlayConfig, which read the stageData chosen
            // here.
            InitWorksData();

            InitSoundData();

            InitAutoPlayConfig();

            // In auto play, replaces the defaults just set with the saved auto-mode switches.
            SetAutoPlayConfig();

            // The scene held the note sound manager.
            if (FindObjectOfType<NoteSoundManager>() == null) gameObject.AddComponent<NoteSoundManager>();

            // リズムゲームの初期化
            rhythmGameManager.Init();

            // キャラクター関連な初期化
            playerController.Init(stageData);

            // The loading watcher below waits for this list, so it is built here if nothing built
            // it earlier.
            if (!HonorificRelativeList.IsCreated)
            {
                HonorificRelativeList.CreateHonorificRelativeData();
            }

            // Adds one placeholder with ID -1 per unit of the list's capacity. With the initial
            // capacity of 3, that makes three empty slots for CachedUseKillerTrick to fill.
            for (int i = useKillerTrickList.Capacity, max = 0; i > max; i--)
            {
                useKillerTrickList.Add(new UseKillerTrick(-1, 0, 0, 0));
            }

            // Polls each frame until the scene loader is idle, the actors are ready, the honorific
            // list exists and no asset is loading. Take(1) comes before the field check, so the
            // check runs only once, and nothing follows if the field scene already exists.
            this.UpdateAsObservable()
                .Where(_ => Require.DontDestroy<SceneLoader>.Instance.IsBusy == false)
                .Where(_ => playerController.IsReady)
                .Where(_ => HonorificRelativeList.IsCreated)
                .Where(_ => !AssetLoader.IsLoading)
                .Take(1) // これ以降処理を行っちゃわないように限定
                // フィールドシーンの存在チェック
                .Where(_ => !SceneUtility.Exists(StageData.SelectedField))
                .Subscribe(_ =>
                {
                    // The completion callback is set before the field scene is requested. It
                    // builds the dance cutscene and starts the battle at once, without waiting for
                    // the cutscene callback.
                    Require.DontDestroy<SceneLoader>.Instance.OnCompleted = () =>
                    {
                        // フィールド完全読み込み後コールする
                        playerController.CreateDanceCutscene(() => {
                            // The callback can arrive after the scene object was destroyed;
                            // Unity's overloaded null comparison catches that case.
                            if( this == null || this.gameObject == null ){ return; }
                            pauseButton.gameObject.SetActive(false);

                            // Without a transition fade object, the callback does nothing more
                            // after hiding the pause button.
                            if (Require.DontDestroy<SceneTransitionFade>.Instance != null)
                            {
                                if (ShowUI)
                                {
                                    rhythmGameManager.Hide();
                                }

                                StartCoroutine( Require.DontDestroy<SceneTransitionFade>.Instance.Enter() );
                                // Waits for the first frame on which the fade reports it is no
                                // longer fading, then hides the rhythm UI for good and enters
                                // EndingDemo.
                                this.ObserveEveryValueChanged(__ => Require.DontDestroy<SceneTransitionFade>.Instance.IsFading)
                                    .Where(isFade => isFade == false)
                                    .Take(1)
                                    .Subscribe(__ => {
                                            rhythmGameManager.ForceHide();
                                            ChangeState(DanceBattleState.EndingDemo);
                                        })
                                    .AddTo(this.gameObject);
                            }
                        });

                        StartDanceBattle();
                    };
                    // Requesting the field scene here leads to the OnCompleted callback above.
                    Require.DontDestroy<SceneLoader>.Instance.AddSceneField(stageData.SelectedField);
                })
                .AddTo(this.gameObject);

            danceStateObserver = new ReplaySubject<DanceBattleState>        ();

            base.Init();
        }

        private void InitWorksData()
        {
            // Battle data has two sources. A works selection builds it from the music and the
            // current team, while a story battle takes it ready-made along with the forced winner
            // and forced tricks. Any other scene data keeps the serialized stageData.
            if (SceneData != null && SceneData is WorksSelectData)
            {
                var valSceneData = (WorksSelectData)SceneData;
                masterID = valSceneData.MusicMasterID;
                stageData = new DanceBattleData(valSceneData, TeamManager.Instance.CurrentTeam);
            }
            else if (SceneData != null && SceneData is StoryDanceBattleData)
            {
                // fromStory makes the pause dialog, the forced tricks and TransitResult take their
                // story branches.
                fromStory = true;
                storyDanceBattleData = (StoryDanceBattleData)SceneData;
                stageData = storyDanceBattleData.DanceBattleData;
                ForceWinTeamID = storyDanceBattleData.WinTeamID;
                PlayerForceKillerTrickData = storyDanceBattleData.PlayerForceKillerTrickData;
                RivalForceKillerTrickData = storyDanceBattleData.RivalForceKillerTrickData;
            }
        }

        private void InitSoundData()
        {
            // サウンドの初期化
            SoundManager.SetSoundMode(SoundMode.DANCE);

            // サウンドデータの読み込み
            SoundManager.LoadCueSheet(
                new [] { "SE_DANCE", "VOICE_DANCE", stageData.SelectedMusicID },
                status => {
                    // Cue sheets load asynchronously. musicInfo is prepared only when loading
                    // succeeds and otherwise stays null, which OnDestroy checks before stopping
                    // the music.
                    if (status == SoundLoader.ErrorStatus.None)
                    {
                        // 楽曲情報の割り当て
                        musicInfo = SoundManager.Prepare(stageData.SelectedMusicID);
                    }
                }
            );
        }

        /// <summary>
        /// Public and static so the defaults can be restored outside a battle; OnDestroy calls it
        /// too.
        /// </summary>
        public static void InitAutoPlayConfig()
        {
            ShowUI = true;
            UseKillerTrick = true;
            ShowRival = true;
        }

        private void SetAutoPlayConfig()
        {
            // First throws if the save data has no switch for an option, so the auto-mode config
            // must hold an entry for each of the three options.
            ShowUI = stageData.IsAutoPlay ? DanceSaveData.AutoModeConfig.SwitchList.First(mode => mode.AutoOption == AutoOption.ShowUI).Flag : true;
            UseKillerTrick = stageData.IsAutoPlay ? DanceSaveData.AutoModeConfig.SwitchList.First(mode => mode.AutoOption == AutoOption.UseKillerTrick).Flag : true;
            ShowRival = stageData.IsAutoPlay ? DanceSaveData.AutoModeConfig.SwitchList.First(mode => mode.AutoOption == AutoOption.ShowRival).Flag : true;
        }

        private void StartDanceBattle()
        {
            // ChangeState only runs handlers already present in stateActionList, and this call
            // runs before the state moves to Ready.
            ControlDanceBattle();

            // ダンスバトル開始前の状態へ切り替える
            ChangeState(DanceBattleState.Ready);
        }

        /// <summary>ダンスバトルの状態を切り替える</summary>
        /// <param name="changeState">切り替えたい状態</param>
        public void ChangeState(DanceBattleState changeState)
        {
            // The request is dropped before CurrentState is touched.
            if (ForbiddenRivalKillerTrick && changeState == DanceBattleState.RivalKillerTrick)
            {
                return;
            }

            // 状態を切り替えて対応するアクションを発火させる
            CurrentState = changeState;
            // A state without a handler only updates CurrentState.
            if (stateActionList != null && stateActionList.ContainsKey(CurrentState))
            {
                if (!paused)
                {
                    stateActionList[CurrentState].Invoke();
                }
                else
                {
                    // Only the latest handler is kept during a pause. A second change in the same
                    // pause overwrites the first, and OnResume runs the stored handler.
                    remainStateAction = stateActionList[CurrentState];
                }
            }
        }

        public void SelectPartnerTimeUp()
        {
                // Emits without the null guard of OnSelectKillerTrickPartner, so Init must have
                // run.
                danceStateObserver.OnNext(DanceBattleState.PlayerKillerTrick);
        }

        #region 各ステートの動作処理

        /// <summary>
        /// ダンスバトルの開始前の状態
        /// </summary>
        private void OnReady()
        {
            // ローディング画像のフェード開始
            StartCoroutine(Require.DontDestroy<SceneTransitionFade>.Instance.Enter());

            // The fade starts at once; half a second later the loading image is hidden and the
            // opening begins.
            Observable.Timer(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ =>
                {
                    // ローディング画像を非表示にする
                    Require.DontDestroy<LoadingProgress>.Instance.HideLoadingImage();

                    // ダンスバトル開始演出へ切り替える
                    ChangeState(DanceBattleState.OpeningDemo);
                })
                .AddTo(gameObject);

        }

        /// <summary>
        /// ダンスバトル開始演出の状態
        /// </summary>
        private void OnOpening()
        {
            // フェードアウトを開始する
            StartCoroutine(Require.DontDestroy<SceneTransitionFade>.Instance.Exit());

            // フェードアウト用の処理
            this.UpdateAsObservable()
                .TakeWhile(_ => Require.DontDestroy<SceneTransitionFade>.Instance.IsFading)
                .Subscribe(_ =>
                {
                    // Resets the player team's spring bones every frame while the fade runs and
                    // stops when the fade ends.
                    playerController.ResetSpringBone(TeamID.Player);
                })
                .AddTo(gameObject);

            // Shared by the tail event and the tap-to-skip handler so that the fade and voice
            // handling runs for only one of them.
            bool demoEnd = false;

            // プレイヤー側のチームのバトル開始演出を行う
            opening = playerController.PlayOpening(() =>
            {
                // Moves on to Dance only if nothing else changed the state during the opening.
                if (this == null || this.gameObject == null) { return; }
                // ライバル側のバトル開始演出が終わった時に、ダンスに切り替える
                if (CurrentState == DanceBattleState.OpeningDemo)
                {
                    ChangeState(DanceBattleState.Dance);
                }

            });

            // デバッグ用 UIをteam_selectシーンから引き継ぐ場合は呼ばないようにしてください
            danceStateObserver.OnNext(DanceBattleState.OpeningDemo);

            // The tail event starts the fade and lets voice playback run out unless a skip did so
            // first. Either way, it marks the demo as ended.
            opening.SetEventByTail(0.3f, () => {
                if( CurrentState == DanceBattleState.OpeningDemo && !demoEnd )
                {
                    StartCoroutine( Require.DontDestroy<SceneTransitionFade>.Instance.Enter() );
                    SoundManager.SetPlayToTheLast( CRI.Adx2.SoundCategory.VOICE );
                }
                demoEnd = true;
            });

            // A tap skips the opening only after the tutorial, while the opening is not paused and
            // the state is still OpeningDemo. Take(1) allows a single skip.
            this.UpdateAsObservable()
                .TakeWhile(_ => demoEnd == false)
                .Where(_ => 
                    opening.IsPaused == false && demoEnd == false && Input.GetMouseButtonDown(0)
                    && User.User.IsTutorialEnd
                    && CurrentState == DanceBattleState.OpeningDemo)
                .Take(1)
                .Subscribe(_ =>
                {
                    demoEnd = true;
                    SoundManager.Stop(CRI.Adx2.SoundCategory.VOICE, -1);
                    StartCoroutine(Require.DontDestroy<SceneTransitionFade>.Instance.Enter());
                    // Waits 0.3 seconds after starting the fade, then jumps the opening to its
                    // LimitTime.
                    Observable.Timer(TimeSpan.FromSeconds(0.3f))
                        .Subscribe(__ =>
                        {
                            opening.CurrentTime = opening.LimitTime;
                        }).AddTo(gameObject);
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// ダンスバトル終了演出の状態
        /// </summary>
        private void OnEnding()
        {
            bool demoEnd = false;
            // Pinning the clock to LimitTime also ends the sync loop and the camera registration
            // stream, both of which stop when the remaining time runs out.
            elapsedTimeRP.Value = LimitTime;
            pauseButton.gameObject.SetActive(false);
            SoundManager.Stop(musicInfo, -1);
            StartCoroutine(Require.DontDestroy<SceneTransitionFade>.Instance.Exit());

            this.UpdateAsObservable()
                .TakeWhile(_ => Require.DontDestroy<SceneTransitionFade>.Instance.IsFading)
                .Subscribe(_ =>
                {
                    playerController.ResetSpringBone(TeamID.Player);
                })
                .AddTo(gameObject);

            // プレイヤー側のチームのバトル終了演出を行う
            ending = playerController.PlayEnding(null);
            // First tail event: lets voices finish and goes to the result once, unless a tap skip
            // got there first.
            ending.SetEventByTail(0.3f, () =>
            {
                if (demoEnd == false)
                {
                    SoundManager.SetPlayToTheLast(CRI.Adx2.SoundCategory.VOICE);
                    demoEnd = true;
                    TransitResult();
                }
            });
            // Second tail event: tells state observers that the ending demo has reached its tail.
            ending.SetEventByTail(0.3f, () =>
            {
                danceStateObserver.OnNext(DanceBattleState.EndingDemo);
            });
            // Unlike the opening skip, this stream has no TakeWhile; Take(1) and demoEnd keep it
            // to a single skip.
            this.UpdateAsObservable()
                .Where(_ => 
                    ending.IsPaused == false && demoEnd == false && Input.GetMouseButtonDown(0) 
                    && User.User.IsTutorialEnd
                    && CurrentState == DanceBattleState.EndingDemo)
                .Take(1)
                .Subscribe(_ =>
                {
                    // Marks the ending as skipped, so OnDestroy force-stops all sound and unloads
                    // the voice cue sheet.
                    isSkipEnding = true;
                    demoEnd = true;
                    SoundManager.Stop(CRI.Adx2.SoundCategory.VOICE, -1);

                    // After 0.3 seconds, stops and destroys the ending cutscene before going to
                    // the result.
                    Observable.Timer(TimeSpan.FromSeconds(0.3f))
                        .Subscribe(__ =>
                        {
                            if (ending != null)
                            {
                                ending.Stop();
                                Destroy(ending.gameObject);
                                ending = null;
                            }
                            TransitResult();
                        }).AddTo(gameObject);
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// ダンスの状態
        /// </summary>
        private void OnDance()
        {
            // Dance is entered again after each killer trick. Once the music has started, those
            // later entries return here and leave the running streams alone.
            if (isStartRP.Value) //音楽が再生されている場合は今後OnDanceを通るので除外
            {
                return;
            }

            // 音楽再生時にポーズボタンを使用可能にする
            if (!stageData.IsAutoPlay)
            {
                // The pause button appears only in manual play and only after the tutorial.
                pauseButton.gameObject.SetActive(true && User.User.IsTutorialEnd);
            }


            if (!isStartRP.Value)
            {
                // ライバル側のチームのダンスを行う
                var cutScene = playerController.PlayDance();
                // LimitTime comes from the dance cutscene's length, and the cutscene follows
                // ElapsedTime instead of its own clock.
                LimitTime = cutScene.MaxTime;
                cutScene.SetSynchronizer(() => ElapsedTime);

                // Reset to 0 so that the spring-bone stream below runs until the first music
                // position arrives.
                soundTime = 0;

                // Resets spring bones every frame until soundTime turns positive.
                this.UpdateAsObservable()
                    .TakeWhile(_ => soundTime <= 0)
                    .Subscribe(_ =>
                    {
                        playerController.ResetSpringBone(TeamID.Player);
                    });

                var currentTime = 0.0f;

                // 音楽再生
                this.UpdateAsObservable()
                    .TakeWhile(_ => isStartRP.Value == false)
                    .ContinueWith(_ => this.UpdateAsObservable())
                    .Where(__ => IsPause == false && isStartRP.Value)
                    .TakeWhile(__ => LimitTime > ElapsedTime)
                    .Subscribe(__ =>
                    {
                        // Sync loop, running once isStartRP is true and stopping at LimitTime.
                        // When the music reports a later position, the clock snaps to it;
                        // otherwise frame time is added. For example, if the music reports 10.00
                        // on two frames in a row, the clock reads 10.00 plus that frame's unscaled
                        // delta on the second frame, and the next report of 10.05 sets it to
                        // 10.05. IsPause stops the loop from advancing.
                        currentTime = SoundManager.GetTime(musicInfo);

                        if (currentTime > soundTime)
                        {
                            soundTime = currentTime;
                            elapsedTimeRP.Value = soundTime;
                        }
                        else if (soundTime > 0)
                        {
                            elapsedTimeRP.Value += Time.unscaledDeltaTime;
                        }
                    })
                    .AddTo(gameObject);

                // Runs once, on the first frame on which the music is playing and the rhythm game
                // is ready, and starts the dance after the lead-in that the fade leaves.
                this.UpdateAsObservable()
                    .Where(_ => SoundManager.IsPlaying(musicInfo) && rhythmGameManager.IsReady && isStartRP.Value == false)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        float time = 0f;
                        bool fadeExit = false;
            
                        // Lead-in left after the fade. With OffsetTime 2.0 and a fade Duration of
                        // 0.5, this is 1.54 seconds, so the wait below runs. With OffsetTime 0.3,
                        // it is -0.16, and the start happens on the first frame.
                        float motionStartRemain = SoundManager.OffsetTime - Require.DontDestroy<SceneTransitionFade>.Instance.Duration + 0.04f ;
                        if (0.0f >= motionStartRemain)
                        {
                            fadeExit = true;
                        }
            
                        SoundManager.Resume(musicInfo);
                        this.UpdateAsObservable()
                            .TakeWhile(__ => fadeExit == false)
                            .Subscribe(__ =>
                            {
                                // Counts unscaled time so that a changed time scale does not
                                // stretch the wait. The check leaves out the 0.04 added above, so
                                // with OffsetTime 2.0 and Duration 0.5 the start comes after 1.5
                                // seconds.
                                time += Time.unscaledDeltaTime;
            
                                if (fadeExit == false && time > (SoundManager.OffsetTime - Require.DontDestroy<SceneTransitionFade>.Instance.Duration))
                                {
                                    fadeExit = true;
                                }
                            }, () =>
                            {
                                // On completion, marks the game started, which lets the sync loop
                                // run. It then fades out, rewinds the dance cutscene to 0 and
                                // takes the current music position as the clock.
                                if (isStartRP.Value == false)
                                {
                                    playerController.ResetSpringBone(TeamID.Player);
                                    isStartRP.Value = true;
                                }
            
                                StartCoroutine(Require.DontDestroy<SceneTransitionFade>.Instance.Exit());
                                cutScene.ForceSetTime(0);
                                currentTime = SoundManager.GetTime(musicInfo);
                                if (currentTime > soundTime)
                                {
                                    soundTime = currentTime;
                                    elapsedTimeRP.Value =  soundTime;
                                }
                            }).AddTo(gameObject);
                    })
                    .AddTo(gameObject);

                //カメラを切り替えるかどうか
                if (ShowRival)
                {
                    // Camera switching between the teams runs only when the rival is shown.
                    OnChangeCameraTarget();
                }
            }
            else
            {
                playerController.ForceUpdateByCurrentTime();
            }
        }

        /// <summary>
        /// 対戦相手が考え中の状態
        /// </summary>
        private void OnRivalThinkOnTime()
        {
            // UIを非表示にする
            rhythmGameManager.Hide();
        }

        /// <summary>
        /// 予約中の状態
        /// </summary>
        private void OnBookingKillerTrickPrepare()
        {
            // Both show flags must be true before the booked tricks run, because
            // AfterBookingKillerTrick reads them to tell which side is still playing.
            IsShowPlayerKillerTrick = true;
            IsShowRivalKillerTrick = true;
            rhythmGameManager.Hide();
        }

        /// <summary>
        /// プレイヤーのキラートリック中の状態
        /// </summary>
        private void OnPlayerKillerTrick()
        {
            // Records the trick for the result screen before its cutscene plays.
            CachedUseKillerTrick();

            //キラートリック中だけ、喋りフェイシャルを遮断する
            playerController.ActivateControll<ActorFacialAction>(false);

            // プレイヤーチームのキルトリック
            var playerKillerTrickCutScene = playerController.PlayKillerTrick(this.KillerTrick, () => {
                // The show flag is cleared before the state check, so AfterBookingKillerTrick sees
                // the player side as done.
                IsShowPlayerKillerTrick = false;
                // Still being in PlayerKillerTrick means a lone trick, which goes to
                // AfterPlayerKillerTrick and scores through AfterKillerTrick. Any other state here
                // means a booked pair, which AfterBookingKillerTrick handles.
                if (CurrentState == DanceBattleState.PlayerKillerTrick)
                {
                    ChangeState(DanceBattleState.AfterPlayerKillerTrick);

                    //喋りフェイシャルを元に戻す

                    playerController.ActivateControll<ActorFacialAction>(true);
                    PlayVoiceForKillerTrickEnd(TeamID.Player);
                    AfterKillerTrick(TeamID.Player);
                }
                else
                {

                    //喋りフェイシャルを元に戻す
                    playerController.ActivateControll<ActorFacialAction>(true);

                    PlayVoiceForKillerTrickEnd(TeamID.Player);
                    AfterBookingKillerTrick(TeamID.Player);
                }
            });

            // The rhythm UI is shown again at the cutscene's tail event.
            playerKillerTrickCutScene.SetEventByTail(0.3f, () => {
                rhythmGameManager.Show();
            });
        }

        /// <summary>
        /// ライバルのキラートリック中の状態
        /// </summary>
        private void OnRivalKillerTrick()
        {
            // A rival cutscene plays only when the rival is shown and this is a lone rival trick.
            // In the booked state, or with the rival hidden, the trick becomes a timed wait on the
            // dance clock.
            if (ShowRival && CurrentState == DanceBattleState.RivalKillerTrick)
            {
                //渡す正確な時間が、Screenとningenで違うので、screenの方には確認できる時間に合わせる
                float screenFadeTime = ElapsedTime;
                // The fade's progress is measured on the dance clock, so it stands still whenever
                // the clock does.
                screenFade.TakeTime = () => ElapsedTime - screenFadeTime;

                screenFade.FadeIn(
                    // 画面に隠れている間にキラトリシーン始まります。
                    () => {
                        //ライバルがキラートリックを使用する時、プレイヤーキラートリックボタンを押しているのなら喋り奪うための対策
                        playerController.ActivateControll<ActorFacialAction>(false);
                        // When the rival cutscene ends, the state moves to AfterRivalKillerTrick
                        // only if it is still RivalKillerTrick. AfterKillerTrick then adds the
                        // score and returns to Dance only from that state.
                        playerController.PlayKillerTrick(RivalKillerTrick, () =>
                        {
                            if (CurrentState == DanceBattleState.RivalKillerTrick) ChangeState(DanceBattleState.AfterRivalKillerTrick);

                            playerController.ActivateControll<ActorFacialAction>(true);
                            PlayVoiceForKillerTrickEnd(TeamID.Rival);
                            AfterKillerTrick(TeamID.Rival);
                        });

                        // キラトリシーン始まった瞬間にポップアップ消去開始。
                        screenFadeTime = ElapsedTime;
                        // The clock mark was reset just before this call, so the fade-out is timed
                        // from the moment the rival cutscene started.
                        screenFade.FadeOut();
                    }
                );
            }
            else
            {
                // For example, a long trick that starts at ElapsedTime 40 completes on the first
                // clock change after the clock reaches 50. Progress is read only when the clock
                // changes, so the wait stops during pauses.
                float duration = rivalKillerTrick.IsLong ? dummyRivalKillerTrickLongSecs : dummyRivalKillerTrickSecs;
                float start = ElapsedTime;
                float elapsed = 0;

                //ここでのupdateはscreen固有の関数を使ってる
                ElapsedTimeRP
                    .TakeWhile((_) => duration > elapsed)
                    .Subscribe((_) =>
                    {
                        elapsed = ElapsedTime - start;
                    },
                    () => //終了時のイベントを登録
                    {
                        // Clears the rival show flag. A lone trick goes through
                        // AfterRivalKillerTrick, and a booked pair is handed to
                        // AfterBookingKillerTrick.
                        IsShowRivalKillerTrick = false;
                        if (CurrentState == DanceBattleState.RivalKillerTrick)
                        {
                            ChangeState(DanceBattleState.AfterRivalKillerTrick);
                            AfterKillerTrick(TeamID.Rival);
                        }
                        else
                        {
                            AfterBookingKillerTrick(TeamID.Rival);
                        }
                    })
                    .AddTo(gameObject);
            }
        }

        /// <summary>
        /// ライバルのキラートリック予約中の状態
        /// </summary>
        private void OnBookingKillerTrick()
        {
            // Both sides start together. With CurrentState at BookingKillerTrick, the rival side
            // takes the timed wait instead of a cutscene.
            OnPlayerKillerTrick();
            OnRivalKillerTrick();
        }

        /// <summary>
        /// キルトリック演出後（演出直後からスコアが切り替わるまでに時差ができるため、スコアに依存したフラグはダメかも）
        /// </summary>
        /// <param name="team"></param>
        private void AfterKillerTrick(TeamID team)
        {
            // The score is added as soon as the trick ends, while the return to Dance waits for 3
            // seconds of dance clock.
            rhythmGameManager.AddKillerTrickScore(team);

            float duration = 3;
            float start = ElapsedTime;
            float elapsed = 0;

            ElapsedTimeRP
                .TakeWhile((_) => duration > elapsed)
                .Subscribe((_) =>
                {
                    elapsed = ElapsedTime - start;
                },
                () =>
                {
                    // Returns to Dance only if the state is still this team's after-state, so a
                    // trick that started during the 3 seconds is not cut short.
                    if ((team == TeamID.Player && CurrentState == DanceBattleState.AfterPlayerKillerTrick)
                    || (team == TeamID.Rival && CurrentState == DanceBattleState.AfterRivalKillerTrick))
                    {
                        ChangeState(DanceBattleState.Dance);
                    }
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// 同時に終わるキラートリック演出後
        /// </summary>
        /// <param name="team"></param>
        private void AfterBookingKillerTrick(TeamID team)
        {
            // With IsEndSameTiming, the side that finishes last adds both scores and returns to
            // Dance; the side that finishes first does nothing here.
            if (IsEndSameTiming)
            {
                //ライバルのキラトリが終わったら（このとき再生待機中のキラトリはないはず）
                if (!IsShowPlayerKillerTrick && !IsShowRivalKillerTrick)
                {
                    rhythmGameManager.AddKillerTrickScore(TeamID.Player);
                    rhythmGameManager.AddKillerTrickScore(TeamID.Rival);
                    ChangeState(DanceBattleState.Dance);
                }
            }
            else
            {
                // Otherwise each side scores as it ends. For example, if the player finishes while
                // the rival still shows, the state becomes AfterBookingPlayerKillerTrick. When the
                // rival then finishes, neither flag is set, and the state returns to Dance.
                rhythmGameManager.AddKillerTrickScore(team);

                if (!IsShowPlayerKillerTrick && IsShowRivalKillerTrick)
                {
                    ChangeState(DanceBattleState.AfterBookingPlayerKillerTrick);
                }
                else if (IsShowPlayerKillerTrick && !IsShowRivalKillerTrick)
                {
                    ChangeState(DanceBattleState.AfterBookingRivalKillerTrick);
                }
                else if (!IsShowPlayerKillerTrick && !IsShowRivalKillerTrick)
                {
                    ChangeState(DanceBattleState.Dance);
                }
            }
        }
        #endregion

        public void OnPause()
        {
            // Repeated calls do nothing until OnResume clears the flag.
            if( paused )
            {
                return;
            }

            // Pauses the music, a long-note sound effect if one is playing, the actors and all
            // voice playback.
            SoundManager.Pause(musicInfo);
            if (NoteSoundManager.LongSeInfo != null)
            {
                SoundManager.Pause(NoteSoundManager.LongSeInfo);
            }

            playerController.Pause();
            SoundManager.Pause(CRI.Adx2.SoundCategory.VOICE);

            // IsPause is not set here, because the app focus and pause handlers set it; OnResume
            // clears both flags.
            paused = true;
        }

        /// <summary>
        /// The open pause dialog, or null. PopupPauseDialog returns early while it is set, so only
        /// one pause dialog exists at a time.
        /// </summary>
        private PopupDialog dialog = null;

        private void PopupPauseDialog()
        {
            if( dialog != null ){ return; }

            // Choice reported by the yes/no dialog. It stays -1 if nothing was reported, and the
            // close handler leaves the battle only when it is 1.
            int selectVal = -1;

            dialog = Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
            if (User.User.IsTutorialEnd)
            {
                // In the ending demo, the game resumes on the next frame, after the caller has
                // paused, without showing a dialog. The dialog instance created above is left
                // unopened and the field is cleared.
                if (CurrentState == DanceBattleState.EndingDemo)
                {
                    //roulette didn't work unless waited until the demo was done
                    dialog = null;
                    Observable.NextFrame().Subscribe(_ => OnResume()).AddTo(gameObject);
                    return;
                }
                // Story battles use their own title and text for the pause dialog.
                string title = String.Empty;
                string description = String.Empty;
                if (!FromStory)
                {
                    title = LocalizeTextManager.GetText(TextType.DanceBattle.PauseTitle);
                    description = LocalizeTextManager.GetText(TextType.DanceBattle.Description);
                }
                else
                {
                    title = LocalizeTextManager.GetText(TextType.DanceBattle.PauseStoryTitle);
                    description = LocalizeTextManager.GetText(TextType.DanceBattle.StoryDescription);
                }

                // The choice is only stored here, and acting on it waits for the dialog's OnClose.
                dialog.OpenYesNo(title, description, "はい", "いいえ")
                    .Subscribe(val => selectVal = val)
                    .AddTo(gameObject);
            }
            else
            {
                // Before the tutorial ends, the dialog has one button, so selectVal stays -1 and
                // closing never leaves the battle.
                string title = LocalizeTextManager.GetText(TextType.DanceBattle.PauseTutorialTitle);
                string description = LocalizeTextManager.GetText(TextType.DanceBattle.TutorialDescription);
                dialog.OpenYes(title, description, "はい")
                    .Subscribe()
                    .AddTo(gameObject);
            }

            dialog.OnClose.Subscribe(_ => 
                                     {
                                         // Leaving the battle: a normal battle returns to the team
                                         // selection menu and counts as a skipped ending, while a
                                         // story battle goes through TransitResult.
                                         if (selectVal == 1 && User.User.IsTutorialEnd)
                                         {
                                             if (!FromStory)
                                             {
                                                 isSkipEnding = true;
                                                 ChangeScene(Scenes.Menu, new[] { Scenes.TeamSelect });
                                             }
                                             else
                                             {
                                                 TransitResult();
                                             }
                                         }
                                         else if (CurrentState == DanceBattleState.EndingDemo && !User.User.IsTutorialEnd)
                                         {
                                             // The tutorial's ending demo, and auto play below,
                                             // resume at once without the countdown.
                                             OnResume();
                                         }
                                         else if (stageData.IsAutoPlay)
                                         {
                                             OnResume();
                                         }
                                         else if (User.User.IsTutorialEnd || !Require.DontDestroy<TutorialManager>.Instance.IsPauseDance)
                                         {
                                             // Other cases resume through the countdown. During
                                             // the tutorial, outside the ending demo and auto
                                             // play, when IsPauseDance is set, no branch runs and
                                             // the battle stays paused.
                                             OnResumePrepare();
                                         }
                                         // Cleared after the choice is handled so that a later
                                         // pause can open a new dialog.
                                         dialog = null;
                                     })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Handler deferred by ChangeState during a pause; OnResume runs it and then clears it.
        /// </summary>
        private Action remainStateAction = null;
        /// <summary>
        /// The running countdown stream, kept so that an app pause or focus loss during the
        /// countdown can stop it.
        /// </summary>
        private IDisposable resumeDispose = null;

        /// <summary>ダンスバトル中断後の再開</summary>
        public void OnResumePrepare()
        {
            // Manual play outside the ending demo resumes after a countdown, while auto play and
            // the ending demo resume at once.
            if (!stageData.IsAutoPlay && CurrentState != DanceBattleState.EndingDemo)
            {
                timeCount.gameObject.SetActive(true);
                int startTime = pauseTime;
                float elapsedTime = 0;
                int changeTime = 0;

                // The scene held a sprite a second of the countdown; blank where none were set.
                if (timeSprites.Length == 0) timeSprites = new Sprite[pauseTime];
                // Shows the first sprite and plays the sound at once; changeTime then counts how
                // many countdown steps have been shown.
                timeCount.sprite = timeSprites[changeTime++];
                int frameRate = Application.targetFrameRate;
                // Each frame counts as 1/targetFrameRate rather than the measured delta, so at a
                // target of 60 the countdown advances by 1/60 per frame, whatever the real frame
                // time.
                float frameTime = 1.0f / (float)frameRate;
                isPauseCountDown = true;
                SoundManager.PlaySe(countDownSE);
                resumeDispose = this.UpdateAsObservable()
                    .TakeWhile(_ => startTime > elapsedTime)
                    .Subscribe(_ =>
                    {
                        elapsedTime += frameTime;

                        // With pauseTime 3, sprite 0 shows at once, sprite 1 once the count passes
                        // 1 and sprite 2 once it passes 2, and the stream ends when the count
                        // reaches 3. Each step plays the sound again.
                        if (startTime > changeTime && elapsedTime > changeTime)
                        {
                            SoundManager.PlaySe(countDownSE);
                            timeCount.sprite = timeSprites[changeTime++];
                        }
                    }, () =>
                    {
                        // Completes into OnResume unless a focus loss cleared isPauseCountDown.
                        if (isPauseCountDown)
                        {
                            OnResume();
                        }
                    }).AddTo(this.gameObject);
            }
            else
            {
                OnResume();
            }
        }

        /// <summary>ダンスバトル再開</summary>
        public void OnResume()
        {
            timeCount.gameObject.SetActive(false);
            SoundManager.Resume(musicInfo);
            if (NoteSoundManager.LongSeInfo != null)
            {
                SoundManager.Resume(NoteSoundManager.LongSeInfo);
            }

            playerController.Resume();
            // Clearing IsPause lets the music sync loop advance the clock again.
            IsPause = false;
            
            paused = false;
            // Runs the state handler that ChangeState held back during the pause, once, after
            // sound and actors are running again.
            if (remainStateAction != null)
            {
                remainStateAction.Invoke();
                remainStateAction = null;
            }
        }

        private void OnChangeCameraTarget()
        {
            // Starts armed, so the first registration waits only for the first random delay.
            IsChangeTarget = true;

            // Check passed to RegistChangeCameraTarget. It returns false in the ending demo and
            // otherwise true only while dancing with more than limitChangeCameraTarget seconds
            // left.
            Func<bool> CheckCondition = () => {

                //リザルトだったら何かあっても動かさない
                if (CurrentState == DanceBattleState.EndingDemo)
                {
                    return false;
                }

                // 期待値チェック条件は、ダンス中にリミットを超えていない時 残り10秒でカメラ切り替え通さない 変更#TASK 3596
                bool returnValue = IsDancing && LimitTime - ElapsedTime > limitChangeCameraTarget;
                // A failed check re-arms registration right away. A passing check re-arms it after
                // a new random delay of 10 to 19 seconds with the default bounds, and only if
                // enough time still remains by then.
                if (!returnValue)
                {
                    IsChangeTarget = true;
                }
                else
                {
                    cameraChangeSec = UnityEngine.Random.Range(cameraChangeMinSec, cameraChangeMaxSec);
                    Observable.Timer(TimeSpan.FromSeconds(cameraChangeSec))
                        .Where(_ => LimitTime - ElapsedTime > limitChangeCameraTarget)// 変更#TASK 3596
                        .Subscribe(_ => { IsChangeTarget = true; })
                        .AddTo(gameObject);
                }
                return returnValue;
            };

            // The first registration waits until ElapsedTime passes this random value, and later
            // ones are paced by the timers in the check. For example, with a first value of 14,
            // the check is registered on the first frame after ElapsedTime 14 on which no main cut
            // event is playing.
            cameraChangeSec = UnityEngine.Random.Range(cameraChangeMinSec, cameraChangeMaxSec);
            //NOTICE[2018/05/16] 終了直前にカメラが切り替わらないように修正
            //実際のカメラ切り替えタイミングは、cameraControlで制御
            this.UpdateAsObservable()
                .TakeWhile(_ => LimitTime - ElapsedTime > limitChangeCameraTarget) // 変更#TASK 3596
                .Where(_ => IsChangeTarget && this.ElapsedTime > cameraChangeSec && playerController.GetMainCutEventNum() == 0)
                .Subscribe(_ =>
                {
                    // Registers the check and disarms until the check or its timer re-arms.
                    playerController.RegistChangeCameraTarget(CheckCondition);
                    IsChangeTarget = false;
                }, () =>
                {
                    // Once no more than limitChangeCameraTarget seconds remain, the camera is set
                    // to the player team on every frame in which no trick is being prepared or
                    // played, until the ending demo.
                    this.UpdateAsObservable()
                        .Where(_ => IsPlayerKillerTrickPrepareOrDoing == false && IsRivalKillerTrickPrepareOrDoing == false)
                        .TakeWhile(_ => CurrentState != DanceBattleState.EndingDemo)
                        .Subscribe(_ =>
                        {
                            playerController.ChangeCameraTarget(TeamID.Player);
                        })
                        .AddTo(gameObject);
                }).AddTo(gameObject);
        }

        private void PlayVoiceForKillerTrickEnd(TeamID teamID)
        {
            // Waits frame by frame until the last trick voice is cleared or its playback is
            // removed. The empty handler only keeps the stream alive.
            this.UpdateAsObservable()
                .TakeWhile(_ => LastKillerTrickVoice != null && SoundManager.GetStatus(LastKillerTrickVoice) != CriAtomExPlayback.Status.Removed)
                .Subscribe(_ =>
                {
                },
                () =>
                {
                    LastKillerTrickVoice = null;
                    // The damage voice plays only when neither side is preparing or playing a
                    // trick.
                    if (IsPlayerKillerTrickPrepareOrDoing == false && IsRivalKillerTrickPrepareOrDoing == false)
                    {
                        // Uses the character at trick target index 0 for the team and a random
                        // variant from 1 to 6, because the integer Random.Range excludes its upper
                        // bound.
                        string voiceName = String.Format(takeDamageFormat, ((int)DanceBattleUtility.GetCharacterIDByKillerTrickTargetIndex(teamID, 0)), UnityEngine.Random.Range(1, 7));
                        SoundUtility.PlayVoice(voiceName);
                        // Raises the interval flag for killerTrickInterval seconds, and each call
                        // starts its own timer.
                        IsKillerTrickInterval = true;
                        Observable.Timer(TimeSpan.FromSeconds(killerTrickInterval))
                        .Subscribe(_ =>
                        {
                            IsKillerTrickInterval = false;
                        }).AddTo(gameObject);
                    }
                }).AddTo(gameObject);
        }

        private void CachedUseKillerTrick()
        {
            bool isSame = false;
            for (int i = 0; i < useKillerTrickList.Count; i++)
            {
                // A negative ID marks a free placeholder, and only the first free slot is used.
                // Solo tricks store two character IDs and a 0 for the third, while trio tricks
                // store three.
                if (0 > useKillerTrickList[i].KillerTrickId)
                {
                    // 使用済みのトリック情報に空があれば使う。
                    if (!KillerTrickMaster.GetPlayerKillerTrick(stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[0]),
                                    killerTrick.KillerTrickID).KillerTrick.IsTrio)
                    {
                        useKillerTrickList[i].Set(killerTrick.KillerTrickID,
                            stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[0]).GetHashCode(),
                            stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[1]).GetHashCode(), 0);
                    }
                    else
                    {
                        useKillerTrickList[i].Set(killerTrick.KillerTrickID,
                            stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[0]).GetHashCode(),
                            stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[1]).GetHashCode(),
                            stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[2]).GetHashCode());
                    }

                    isSame = true;
                    break;
                }
            }

            // With all three placeholders filled, a fourth trick is appended as a new entry.
            if (!isSame)
            {
                // 使用済みのトリック情報に空がなければ追加する。
                if (!KillerTrickMaster.GetPlayerKillerTrick(stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[0]),
                                killerTrick.KillerTrickID).KillerTrick.IsTrio)
                {
                    useKillerTrickList.Add(new UseKillerTrick(killerTrick.KillerTrickID,
                        stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[0]).GetHashCode(),
                        stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[1]).GetHashCode(), 0));
                }
                else
                {
                    useKillerTrickList.Add(new UseKillerTrick(killerTrick.KillerTrickID,
                        stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[0]).GetHashCode(),
                        stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[1]).GetHashCode(),
                        stageData.PlayerTeamDeck.GetCharacterID(killerTrick.Indexes[2]).GetHashCode()));
                }
            }

        }

        /// <summary>
        /// Set when the ending is skipped or the battle is left through the dialog or the story
        /// path. OnDestroy then force-stops all sound and unloads the voice cue sheet.
        /// </summary>
        private bool isSkipEnding = false;

        /// <summary>
        /// 結果処理へ移る
        /// </summary>
        private void TransitResult()
        {
            if (!User.User.IsTutorialEnd)
            {
                // During the tutorial, the scene changes only once the tutorial reaches its gacha
                // step, which is checked every frame.
                this.UpdateAsObservable()
                    .Where(_ => Require.DontDestroy<TutorialManager>.Instance.Progress == (int)TutorialManager.TutorialProgress.GACHA_CONTENT)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        ChangeScene(Scenes.Menu, new[] { Scenes.Gacha});
                    }).AddTo(this);
            }
            else if (!fromStory)
            {
                var score = rhythmGameManager.GetResultData();
                // Placeholders keep ID -1, so only tricks that were actually used are counted; an
                // ID of 0 is left out as well.
                var count = useKillerTrickList.Count(item => item.KillerTrickId > 0);
                UseKillerTrickArray useKillerTrickInfo = null;
                var killerTrickUsed = count > 0;

                if (killerTrickUsed)
                {
                    useKillerTrickInfo = new UseKillerTrickArray();
                    useKillerTrickInfo.useKillerTrick =
                    useKillerTrickList.Where(item => item.KillerTrickId > 0).ToArray();
                }

                // Character IDs must differ across both decks, because Dictionary.Add throws on a
                // repeated key.
                Dictionary<int, int> characterCostumeList = new Dictionary<int, int>();
                foreach(var actor in StageData.PlayerTeamDeck.Actors )
                {
                    // Key：キャラクターID Value：コスチュームID
                    characterCostumeList.Add( (int)actor.CharacterID, actor.CostumeID );
                }
                foreach(var actor in StageData.RivalTeamDeck.Actors )
                {
                    // Key：キャラクターID Value：コスチュームID
                    characterCostumeList.Add( (int)actor.CharacterID, actor.CostumeID );
                }

                // The names match the used tricks array one to one, and both stay null when no
                // trick was used.
                string[] killerTrickNameList = killerTrickUsed ? new string[useKillerTrickInfo.useKillerTrick.Length] : null;
                if (killerTrickUsed)
                {
                    for (int i = 0; i < killerTrickNameList.Length; i++)
                    {
                        killerTrickNameList[i] = KillerTrickMaster.GetKillerTrickName(useKillerTrickInfo.useKillerTrick[i].KillerTrickId);
                    }
                }

                var data = new ResultData(stageData.MusicName, masterID, stageData.Difficulty,
                    stageData.RivalLevel, score, useKillerTrickInfo, stageData.FieldImageName,
                    characterCostumeList, killerTrickNameList, Scenes.Menu, new[] { Scenes.DanceBattleResult});
                ChangeScene(Scenes.Menu, new[] { Scenes.DanceBattleResult}, data);
            }
            else
            {
                isSkipEnding = true;

                // Group 1 takes the three characters after ma, so for a scenario ID of ma012_003
                // the select ID becomes 12. int.Parse throws if those characters are not a number.
                Regex reg = new Regex("ma(...)_...");
                Match match = reg.Match(storyDanceBattleData.ScenarioId);

                // A non-negative ResumeIndex resumes the story at the entry after the battle;
                // otherwise the story select screen opens in main scenario mode.
                if (0 <= storyDanceBattleData.ResumeIndex)
                {
                    var storySceneData = new StorySceneData(StorySceneData.SelectMode.Resume, Scenes.DanceBattle, null, false);
                    storySceneData.ScenarioId = storyDanceBattleData.ScenarioId;
                    // Falls back to 1 when the scenario ID does not match.
                    storySceneData.SelectID = match.Success ? int.Parse(match.Groups[1].Captures[0].Value) : 1;
                    storySceneData.ResumeIndex = storyDanceBattleData.ResumeIndex + 1;
                    storySceneData.Reward = storyDanceBattleData.Reward;

                    ChangeScene(Scenes.Story, null, storySceneData);
                }
                else
                {
                    var storySceneData = new StorySceneData(StorySceneData.SelectMode.MainScenario, Scenes.DanceBattle, null, false);
                    if (match.Success)
                    {
                        int selectId = int.Parse(match.Groups[1].Captures[0].Value);
                        storySceneData.SelectID = selectId;
                    }
                    
                    if ( storyDanceBattleData != null )
                    {
                        storySceneData.Reward = storyDanceBattleData.Reward;
                    }

                    ChangeScene(Scenes.Menu, new[] { Scenes.StorySelect }, storySceneData);
                }
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            // App events are ignored until the music has started and reported a position.
            if (IsStartRP.Value && soundTime > 0)
            {
                // The first loss of focus pauses the game and opens the dialog.
                if (!focus && !IsPause)
                {
                    IsPause = true;
                    PopupPauseDialog();
                    OnPause();
                }
                else if (!focus && IsPause)
                {
                    // If focus is lost again while already paused, a running countdown is stopped
                    // and the pause dialog reopens; the dialog method returns early if one is
                    // still open.
                    if (resumeDispose != null)
                    {
                        resumeDispose.Dispose();
                        resumeDispose = null;
                    }

                    if (isPauseCountDown)
                    {
                        isPauseCountDown = false;
                        timeCount.gameObject.SetActive(false);
                        PopupPauseDialog();
                    }
                }
            }
        }

        private void OnApplicationPause(bool pause)
        {
            // Same handling as OnApplicationFocus, for the app being sent to the background.
            if (IsStartRP.Value && soundTime > 0)
            {
                if (pause && !IsPause)
                {
                    IsPause = pause;
                    PopupPauseDialog();
                    OnPause();
                }
                else if (pause && IsPause)
                {
                    if (resumeDispose != null)
                    {
                        resumeDispose.Dispose();
                        resumeDispose = null;
                    }

                    if (isPauseCountDown)
                    {
                        isPauseCountDown = false;
                        timeCount.gameObject.SetActive(false);
                        PopupPauseDialog();
                    }
                }
            }
        }

        private void OnDestroy()
        {
            // Restores the normal global time scale.
            Time.timeScale = 1.0f;

            KillerTrickMaster.Release();
            LastKillerTrickVoice = null;

            //シーン開始時に設定した値をリセット
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Input.multiTouchEnabled = false;
            // Static state is reset here so that the next scene or battle does not read values
            // left by this one.
            InitAutoPlayConfig();

            // 状態をダンスバトルの開始前に戻す
            CurrentState = DanceBattleState.Prepare;

            // Handlers are nulled and the dictionary is cleared and dropped. A later ChangeState
            // call finds no dictionary and only sets CurrentState.
            if (stateActionList != null && stateActionList.Count > 0)
            {
                var keys = stateActionList.Keys.ToArray();

                for (int i = 0; i < keys.Length; i++)
                {
                    stateActionList[keys[i]] = null;
                }

                stateActionList.Clear();
            }
            stateActionList = null;

            remainStateAction = null;

            if (opening != null)
            {
                Destroy(opening.gameObject);
                opening = null;
            }
            if (ending != null)
            {
                Destroy(ending.gameObject);
                ending = null;
            }
            killerTrick = null;
            rivalKillerTrick = null;

            // Only the entries are nulled, and the list keeps its length.
            for (int i = 0; i < useKillerTrickList.Count; i++)
            {
                useKillerTrickList[i] = null;
            }
            danceSaveData = null;

            PlayerForceKillerTrickData = null;
            RivalForceKillerTrickData = null;

            // The dance SE and music cue sheets are always unloaded, but the voice sheet only when
            // the ending was skipped.
            SoundManager.UnloadCueSheet(new [] { "SE_DANCE", stageData.SelectedMusicID }, null);

            //強制終了の場合は、平行して説明が流れているので、明示的に止めます（HPを感知しなくなったため、強制終了で同時に流れるように変更）
            if (isSkipEnding)
            {
                // A skipped ending force-stops every sound and switches the sound mode back to
                // menu. Otherwise only the music is stopped, and only if it was prepared.
                SoundManager.ForceStop();
                SoundManager.SetSoundMode(SoundMode.MENU);
                SoundManager.UnloadCueSheet(new[] { "VOICE_DANCE" }, null);
            }
            else if (musicInfo != null && musicInfo.instanceId > 0)
            {
                SoundManager.Stop(musicInfo, -1);
                musicInfo = null;
            }

            // 破棄してないやつを破棄しちゃる
            if (resumeDispose != null)
            {
                resumeDispose.Dispose();
                resumeDispose = null;
            }
            if (isStartRP != null)
            {
                isStartRP.Dispose();
                isStartRP = null;
            }
            if (elapsedTimeRP != null)
            {
                elapsedTimeRP.Dispose();
                elapsedTimeRP = null;
            }

            // Releases the utility's hold on this scene, as Init did before registering it.
            DanceBattleUtility.Release();
        }
    }
}

/*
 * Runs the timing-adjustment screen. It loads the lane settings and a fixed note sheet, then opens
 * a popup where the player changes a delay value in steps of 1/60 second while one reference note
 * per lane moves to preview it. Choosing Play prepares the music, and Play then drives elapsed
 * time from the music clock through the static elapsedTimeRP. PlayerNotes spawns each note as its
 * fade window opens, and tap differences are summed through the static SetTimingDiff. When the
 * music stops, the popup reopens showing the current value plus the average difference. Back saves
 * the value, and Cancel restores the delay in effect on entry.
 */
namespace ValdeNor.Menu
{
    using Common;
    using DanceBattle;
    using DanceBattle.Note;
    using VELBEVEX.AssetBundle;
    using ValdeNor.UI;
    using SaveData;
    using SceneManage.Scene;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// ダンス設定のタイミング調整
    /// </summary>
    public class TimingAdjustment : MenuChildScene
    {
        /// <summary>経過時間</summary>
        private static FloatReactiveProperty elapsedTimeRP = new FloatReactiveProperty(0.0f);

        /// <summary>経過時間</summary>
        public static FloatReactiveProperty ElapsedTimeRP
        {
            get { return elapsedTimeRP; }
        }

        /// <summary>はじまっているか</summary>
        private static bool isStart = false;

        /// <summary>
        /// Set by Play and cleared when the music ends or the pause button is pressed. It gates the
        /// per-frame clock loop and the note-spawning subscription.
        /// </summary>
        public static bool IsStart
        {
            get { return isStart; }
        }

        public static float DiffTiming { get; set; }

        [SerializeField]
        [Header("初動作成ノーツ数")]
        private int initNoteCreateNum = 15;

        [SerializeField]
        [Header("NotePrefab")]
        private NoteDisplayController notePrefab;

        [SerializeField]
        private TimingAdjustmentTapManager tapEvaluateManager;

        [SerializeField]
        private Button pauseButton;

        [SerializeField]
        private TimingAdjustmentPopup timingAdjustmentPopupPrefab;

        [SerializeField]
        private OptionPopup optionPopupPrefab;

        /// <summary>
        /// Scale from popup units to a shift along the lane for the reference notes; MoveTimingNode
        /// uses it.
        /// </summary>
        private const float durationTime = 1.2f;

        /// <summary>
        /// ノートレーン設定リストファイル
        /// </summary>
        private const string laneSettlingList = @"Note/NoteLaneSettingList";

        /// <summary>
        /// ノートシートファイルバンドル名
        /// </summary>
        private readonly string noteSheetBundleName = @"NotesSheet/mus_timing_adjust";

        /// <summary>
        /// ノートシートファイル名
        /// </summary>
        private readonly string noteSheetName = @"NotesSheet01";

        /// <summary>
        /// 楽曲アセット名
        /// </summary>
        private readonly string musicName = @"BGM_MENU_TIMING_ADJUST";

        /// <summary>
        /// ノートレーン設定リスト
        /// </summary>
        private NoteLaneSettingList laneSettings;

        /// <summary>
        /// ノートシート
        /// </summary>
        private NotesSheet noteSheet;

        /// <summary>
        /// レーンに表示するオブジェクトリスト
        /// </summary>
        private List<NotePresenter> noteObjectList = new List<NotePresenter>();

        //調整用ノーツリスト
        private List<NotePresenter> timingNoteList = new List<NotePresenter>();

        /// <summary>
        /// 曲情報
        /// </summary>
        private CRI.Adx2.PlayInfo musicInfo;

        /// <summary>
        /// ユーザーディレイ保管用
        /// </summary>
        private float defaultUserDelayTime;

        /// <summary>
        /// Highest music time read so far. Elapsed time takes the music value only when a new
        /// reading exceeds this one.
        /// </summary>
        private float soundTime;

        /// <summary>
        /// Index of the next sheet note not yet spawned. The spawn loop stops at the first note
        /// that is not yet due, so the sheet must be ordered by StartTime.
        /// </summary>
        private int playerCurrentNoteIndex;

        /// <summary>
        /// ノートデータの数
        /// </summary>
        private int noteDataNum;

        /// <summary>
        /// 調整値
        /// </summary>
        private int timingValue;

        /// <summary>
        /// The sum and the count of tap differences reported through SetTimingDiff. Play resets
        /// both, and their average becomes the popup's result.
        /// </summary>
        private static float timingDiff = 0.0f;

        private static int diffCount = 0;

        /// <summary>
        /// Note生成
        /// </summary>
        /// <returns></returns>
        private NoteTimeStateEvent CreateNote()
        {
            NoteTimeStateEvent n = new NoteTimeStateEvent();
            n.Init(null);
            return n;
        }

        /// <summary>
        /// ノートオブジェクト生成
        /// </summary>
        /// <returns></returns>
        private NotePresenter CreateNoteObject()
        {
            NotePresenter note = new NotePresenter();

            // Each display starts inactive and is parented under this screen, so it goes away
            // together with this GameObject.
            NoteDisplayController display = Instantiate(notePrefab);
            display.Init();
            display.gameObject.SetActive(false);
            display.transform.SetParent(gameObject.transform);

            note.Init(display);

            return note;
        }

        /// <summary>
        /// リソース読み込み
        /// </summary>
        public override void Init(System.Action initEndEvent = null)
        {
            // The delay in effect when the screen opens; Cancel restores it.
            defaultUserDelayTime = CRI.Adx2.SoundManager.UserDelayTime;

            // The scene held the note sound manager.
            if (FindObjectOfType<NoteSoundManager>() == null) gameObject.AddComponent<NoteSoundManager>();

            // Stops the music and clears isStart, which ends the clock and spawn subscriptions. It
            // then leaves and saves timingValue, which is the value last committed by Play or
            // Back.
            pauseButton
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    CRI.Adx2.SoundManager.Stop(musicInfo);
                    isStart = false;
                    BackScene(true);
                }).AddTo(this.gameObject);

            // 1. ノートレーン設定読み込みを読み込む
            // 2. ノートシート読みこみ
            //1
            this.RequireLoadedAsset(laneSettlingList, (_asset) =>
            {
                laneSettings = _asset;
                // The tap manager is set up before the reference notes. Each lane gets one
                // reference note at double scale and half alpha, placed on its end position.
                tapEvaluateManager.Init(laneSettings);

                //調整用ノーツの作成
                for (int i = 0; i < laneSettings.SettingList.Length; i++)
                {
                    NotePresenter note = CreateNoteObject();
                    timingNoteList.Add(note);
                    note.DisplayObject.SetScale(new Vector3(2.0f, 2.0f, 1));
                    note.DisplayObject.SetPosition(laneSettings.SettingList[i].EndPos);
                    note.DisplayObject.SetNoteAlpha(0.5f);
                }

                //2
                AssetLoader.LoadAsObservable<NotesSheet>(noteSheetBundleName, noteSheetName, true)
                    .Subscribe(_sheet =>
                    {
                        noteSheet = Instantiate(_sheet);
                        noteDataNum = noteSheet.NoteDataList.Count;
                        // The popup opens only after both assets have loaded, and base.Init runs
                        // once the popup is created.
                        OpenPopup(false);
                        base.Init();
                    }).AddTo(this.gameObject);
            });
        }

        /// <summary>
        /// ノートレーン設定を読み込んで渡す
        /// </summary>
        private void RequireLoadedAsset(string assetPath, Action<NoteLaneSettingList> loaded)
        {
            AssetLoader.LoadAsObservable<NoteLaneSettingList>(assetPath)
                .Subscribe(loaded)
                .AddTo(this.gameObject);
        }

        /// <summary>
        /// 曲を再生
        /// </summary>
        private void Play()
        {
            // Clears the tap statistics so the result covers only this run.
            timingDiff = 0.0f;
            diffCount = 0;

            if (elapsedTimeRP == null)
                elapsedTimeRP = new FloatReactiveProperty(0.0f);

            //楽曲再生
            elapsedTimeRP.Value = 0.0f;
            soundTime = 0.0f;
            
            // Play is the callback handed to Prepare in OpenPopup; the prepared cue is resumed
            // here.
            CRI.Adx2.SoundManager.Resume(musicInfo);
            isStart = true;

            //ノーツを落とす
            PlayerNotes();
            // タイミングはかるEVフラグをあげる
            tapEvaluateManager.StartEvaluate();

            //楽曲終了イベント
            this
               .UpdateAsObservable()
               .Where(__ => isStart)
               .TakeWhile(__ => CRI.Adx2.SoundManager.IsPlaying(musicInfo))
               .Subscribe(_ =>
               {
                   // Runs each frame while isStart is set and the music is playing. soundTime only
                   // grows. When a reading does not exceed it, elapsed time advances by the
                   // unscaled frame time, so it can briefly run ahead until a larger music reading
                   // replaces it.
                   float time = CRI.Adx2.SoundManager.GetTime(musicInfo);
                   if (time > soundTime)
                   {
                       soundTime = time;

                       // 楽曲から現在の時間を取得
                       elapsedTimeRP.Value = soundTime;
                   }
                   else
                   {
                       // 楽曲から時間が取れない時は仮想時間を更新
                       elapsedTimeRP.Value += Time.unscaledDeltaTime;
                   }
                   ;

               }, () =>
               {
                   //終了
                   if (musicInfo != null)
                   {
                       // Runs when IsPlaying turns false and reopens the popup in result mode.
                       // After the pause button clears isStart, the Where drops frames before
                       // TakeWhile sees them, so this handler does not run on that path.
                       CRI.Adx2.SoundManager.Stop(musicInfo);
                       OpenPopup(true);
                   }

                   isStart = false;
               })
               .AddTo(this.gameObject);
        }

        /// <summary>
        /// ノーツ落下処理
        /// </summary>
        private void PlayerNotes()
        {
            playerCurrentNoteIndex = 0;

            // These scale and fade values are shared by every lane.
            float startScale = laneSettings.StartScaleRate;
            float endScale = laneSettings.EndScaleRate;
            float fadeTime = laneSettings.FadeTime;

            Action<NoteTimeStateEvent> setEvaluateTarget = (note) =>
            {
                // 判定対象を設定
                tapEvaluateManager.SetTarget(note);
            };

            List<int> forceMissIDList = new List<int>();

            // When a long-note start or passing note is missed, its child ID and its tail ID are
            // queued. Those notes then end as Miss when they spawn, without being shown. The tail
            // ID is added only once, but the child ID is added each time.
            Action<EvaluateType, NoteData> onNoteEnd = (evaluateType, noteData) =>
            {
                //Missを発生させる判定
                if (evaluateType == EvaluateType.Miss)
                {
                    //ロングノーツ情報記憶
                    if (noteData.NoteType == NoteType.LongStart || noteData.NoteType == NoteType.LongPassing)
                    {
                        forceMissIDList.Add(noteData.LongChildID);
                        //Missになるロングが出てくる
                        if (!forceMissIDList.Contains(noteData.TailNoteID))
                            forceMissIDList.Add(noteData.TailNoteID);
                    }
                }
            };

            List<NoteData> useNoteList = noteSheet.NoteDataList;

            // Runs on each elapsed-time value. A ReactiveProperty also pushes its current value,
            // 0, on subscribe. The TakeWhile ends the subscription at the first value that arrives
            // after isStart is cleared.
            elapsedTimeRP
                .TakeWhile(_ => isStart)
                .Subscribe(t =>
                {
                    for (var i = playerCurrentNoteIndex; i < noteDataNum; i++)
                    {
                        NoteData d = useNoteList[i];

                        // A note spawns once t reaches StartTime minus FadeTime. For example,
                        // StartTime 5.0 with FadeTime 1.0 spawns at t of 4.0 or more. Breaking
                        // here holds back every later note as well.
                        if (d.StartTime - fadeTime > t) break;

                        // Idle状態のNotePresenter
                        NotePresenter note = noteObjectList.FirstOrDefault(_note => _note.IsIdle);

                        // 無いときは新規作成する
                        if (note == null)
                        {
                            note = CreateNoteObject();
                        }

                        // The hash code also indexes SettingList, so the order of SettingList must
                        // follow the lane type values.
                        int laneIndex = d.NoteLaneType.GetHashCode();

                        //レーンごとのノーツ再生
                        note.Set(d, onNoteEnd);
                        
                        // A queued forced miss is set, ended at once as Miss, removed from the
                        // queue and skipped without being activated.
                        if (forceMissIDList.Contains(d.ID))
                        {
                            note.End(EvaluateType.Miss);
                            forceMissIDList.Remove(d.ID);
                            playerCurrentNoteIndex = i + 1;
                            continue;
                        }

                        // Moves the note from the lane start to the lane end over the fade
                        // settings. setEvaluateTarget lets the note register itself with the tap
                        // manager.
                        note.ActiveTimingNote(
                             laneSettings.SettingList[laneIndex].StartPos,
                             laneSettings.SettingList[laneIndex].EndPos,
                             startScale,
                             endScale,
                             fadeTime,
                             setEvaluateTarget);
                        // 次に流すノートのインデックスを更新
                        playerCurrentNoteIndex = i + 1;
                    }
                });
        }

        private void OpenPopup(bool isResult)
        {
            bool isPopup = true;
            int moveTiming, currentTiming;
            // Converts the delay in seconds to popup units; 0.05 s becomes 3.
            currentTiming = moveTiming = (int)(CRI.Adx2.SoundManager.UserDelayTime * 60);

            if (isResult && diffCount > 0)
            {
                // Adds the average difference in units, truncated toward zero. With a current
                // value of 3 and timingDiff 0.3 over 10 taps, 0.03 × 60 = 1.8 becomes 1, giving 4.
                currentTiming = moveTiming + (int)(timingDiff / diffCount * 60);
            }

            // The current value is the editable value and the suggestion is the result. Outside
            // result mode the two are equal and the result area stays hidden.
            PopupAnimatorCustom popupAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(timingAdjustmentPopupPrefab);
            TimingAdjustmentPopup popup = (TimingAdjustmentPopup)popupAnimator.Popup;
            popup
                .Initialize(moveTiming, currentTiming, isResult)
                .Open(false)
                .Subscribe(tapType =>
                {
                    switch (tapType)
                    {
                        case TimingAdjustmentTapType.Play:
                            // Play and Back commit the popup value as seconds (4 becomes about
                            // 0.067 s) and keep it in timingValue for saving.
                            CRI.Adx2.SoundManager.UserDelayTime = popup.CurrentTiming / 60f;
                            timingValue = popup.CurrentTiming;
                            musicInfo = CRI.Adx2.SoundManager.Prepare(musicName, 0, 1, 0, Play);
                            break;
                        case TimingAdjustmentTapType.Back:
                            CRI.Adx2.SoundManager.UserDelayTime = popup.CurrentTiming / 60f;
                            timingValue = popup.CurrentTiming;
                            BackScene(true);
                            break;
                        case TimingAdjustmentTapType.Cancel:
                            // Cancel restores the entry delay and leaves without saving.
                            CRI.Adx2.SoundManager.UserDelayTime = defaultUserDelayTime;
                            BackScene(false);
                            break;
                    }

                    // Clearing isPopup ends the preview loop below, and the loop's completion
                    // hides the reference notes.
                    isPopup = false;
                },
                () =>
                {
                    Destroy(popupAnimator.gameObject);
                }).AddTo(this);
            ShowTimingNode(true);
            
            bool initMove = false;
                this.UpdateAsObservable()
                    .TakeWhile(_=>isPopup)
                    .Subscribe(_ =>
                    {
                        // Repositions the reference notes whenever the value changes, and once on
                        // the first frame even if it has not changed, because moveTiming starts
                        // equal to it.
                        if (moveTiming != popup.CurrentTiming || !initMove)
                        {
                            MoveTimingNode(popup.CurrentTiming);
                            moveTiming = popup.CurrentTiming;
                            initMove = true;
                        }
                    },()=> 
                    {
                        ShowTimingNode(false);
                    }).AddTo(this);

        }

        private void ShowTimingNode(bool isActive)
        {
            if (timingNoteList != null)
                for (int i = 0; i < timingNoteList.Count; i++)
                {
                    timingNoteList[i].DisplayObject.gameObject.SetActive(isActive);
                }
        }

        private void MoveTimingNode(int timing)
        {
            for (int i = 0; i < laneSettings.SettingList.Length; i++)
            {
                // The shift is durationTime × timing / 60 lane lengths past the end. For timing 5
                // this is 0.1, so the note sits 10% of the lane beyond EndPos. Negative values
                // pull it back toward the start.
                float time = durationTime * timing / 60;
                Vector3 diff = laneSettings.SettingList[i].EndPos - laneSettings.SettingList[i].StartPos;
                timingNoteList[i].DisplayObject.SetPosition(laneSettings.SettingList[i].EndPos + diff * time);
            }
        }

        private void BackScene(bool isSave)
        {
            if (isSave)
            {
                // Writes the kept value into the config save data as TapTimingValue.
                ConfigSaveData save = VELBEVEX.JsonSaveData<ConfigSaveData>.Load();
                save.TapTimingValue = timingValue;
                save.Save();
            }
            
            MenuController.Show(true);
            // Registers a callback for when the next scene finishes its init. It opens the option
            // popup, which destroys itself and disposes its own subscription when it completes.
            Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.InitEndSceneEvent = () =>
            {
                PopupAnimatorCustom optionAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(optionPopupPrefab);
                OptionPopup popup = (OptionPopup)optionAnimator.Popup;
                System.IDisposable dispose = null;
                dispose = popup
                    .Open(false)
                    .Subscribe(_ => { },
                        () =>
                        {
                            Destroy(optionAnimator.gameObject);
                            if (dispose != null)
                                dispose.Dispose();
                        });
            };
            // The hook must be set before PrevScene starts the scene change.
            PrevScene();
        }

        /// <summary>
        /// 各レーンのDiffの合計とその回数を取得してスコア計算のためSetする
        /// </summary>
        /// <param name="diff"></param>
        public static void SetTimingDiff(float diff)
        {
            // Sums across all lanes until Play resets it. Being static, it can be called without a
            // reference to this screen.
            timingDiff += diff;
            diffCount += 1;
        }

        private void OnApplicationFocus(bool focus)
        {
            // Regaining focus resumes the music only during a run. Every other case pauses the
            // music whenever a cue has been prepared.
            if (isStart && focus)
            {
                CRI.Adx2.SoundManager.Resume(musicInfo);
            }
            else if(musicInfo != null)
            {
                CRI.Adx2.SoundManager.Pause(musicInfo);
            }
        }

        private void OnApplicationPause(bool pause)
        {
            // Pauses only during a run; resuming is left to OnApplicationFocus.
            if (isStart && pause)
            {
                CRI.Adx2.SoundManager.Pause(musicInfo);
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < noteObjectList.Count; i++)
            {
                noteObjectList[i] = null;
            }
            noteObjectList.Clear();
            noteObjectList = null;

            for (int i = 0; i < timingNoteList.Count; i++)
            {
                timingNoteList[i] = null;
            }
            timingNoteList.Clear();
            timingNoteList = null;

            // The static clock is disposed and set to null; Play creates a new one if it finds
            // null.
            if (elapsedTimeRP != null)
                elapsedTimeRP.Dispose();
            elapsedTimeRP = null;

            // Returns the sound mode to menu and unloads this screen's music cue sheet and
            // SE_DANCE.
            CRI.Adx2.SoundManager.SetSoundMode(CRI.Adx2.SoundMode.MENU);
            CRI.Adx2.SoundManager.UnloadCueSheet(new string[] { musicName, "SE_DANCE" }, null);

            // Stops the cue only if a run is still in progress, then drops the reference.
            if (musicInfo != null && musicInfo.instanceId > 0)
            {
                if (isStart)
                    CRI.Adx2.SoundManager.Stop(musicInfo);

                 musicInfo = null;
            }
        }
    }
}

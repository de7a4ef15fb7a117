/*
 * Runs the note side of a two-team dance battle: it loads lane settings and a normal and a
 * killer-trick note sheet, then spawns and judges notes for the player and the rival from a
 * per-tick time stream. Init starts the asset loads, and IsReady turns true only after both loads
 * have completed. When IsStartRP first becomes true, SetField starts the field-attribute schedule
 * and PlayRhythmGame starts one subscription per team. Each subscription walks its sheet from a
 * saved index, takes idle notes from pools filled in Start, and swaps to the other sheet around
 * the opposing team's killer trick through ChangeNoteSheet. All subscriptions are tied to this
 * GameObject with AddTo, so destroying it stops them.
 */
using LinqExtension;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network.Common;
using ValdeNor.DanceBattle;
using ValdeNor.DanceBattle.Note;
using ValdeNor.DanceBattle.Score;
using ValdeNor.DanceBattle.Skill;
using ValdeNor.DanceBattle.UI;
using ValdeNor.User;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// リズムゲームの管理クラス
    /// </summary>
    public class RhythmGameManager : MonoBehaviour
    {
        /// <summary>
        /// Start uses this count twice: once to pre-create rival note events and once to pre-create
        /// player note presenters with display objects.
        /// </summary>
        [SerializeField] private int initNoteCreateNum = 15;
        /// <summary>
        /// Number of trail controllers built in Init after the lane settings finish loading,
        /// because each trail needs the lane start and end positions.
        /// </summary>
        [SerializeField] private int initNoteLineCreateNum = 15;

        /// <summary>
        /// Instantiated once per pooled player note in CreateNoteObject; rival notes have no
        /// display object.
        /// </summary>
        [SerializeField] private NoteDisplayController notePrefab = null;
        [SerializeField] private NoteTrailController noteTrailPrefab = null;

        /// <summary>
        /// Receives every judgement, score and field-attribute change that this manager produces.
        /// </summary>
        [SerializeField] private DanceBattleEvaluateManager evaluateManager = null;
        [SerializeField]DanceBattleUI danceBattleUI = null;
        [SerializeField] BpmUI bpmUI = null;

        [SerializeField] protected int[] addValues = new int[] {10, 7, 4, 0};

        /// <summary>
        /// リズムゲーム全体の準備が出来たかどうか
        /// たまに遅延するので、判定を持っておく.
        /// </summary>
        public bool IsReady
        {
            get
            {
                // Both flags are set only in load-completion callbacks in Init, so this stays
                // false until both the lane settings and the two note sheets have arrived.
                return isLoadedLaneSettings && isLoadedNoteSheet;
            }
        }

        /// <summary>
        /// Set at the end of the callback that LoadNoteSheet runs after both sheets have loaded and
        /// the skills are set up.
        /// </summary>
        private bool isLoadedNoteSheet = false;
        private bool isLoadedLaneSettings = false;

        public int[] AddValues
        {
            set { addValues = value; }
        }

        /// <summary>
        /// プレイヤー用のパラメータ
        /// </summary>
        public static TeamRhythmParam PlayerRhythmParam
        {
            get
            {
                // Created lazily on first access; OnDestroy resets the static field to null, so
                // the next battle gets a new instance.
                if (playerRhythmParam == null)
                    playerRhythmParam = new TeamRhythmParam();

                return playerRhythmParam;
            }
        }
        private static TeamRhythmParam playerRhythmParam = null;

        /// <summary>
        /// ライバル用のパラメータ
        /// </summary>
        public static TeamRhythmParam RivalRhythmParam
        {
            get
            {
                if (rivalRhythmParam == null)
                    rivalRhythmParam = new TeamRhythmParam();

                return rivalRhythmParam;
            }
        }
        private static TeamRhythmParam rivalRhythmParam = null;

        /// <summary>
        /// Assigned only when the team's first actor has skill data with a SkillId above zero;
        /// otherwise it stays null.
        /// </summary>
        private SkillController playerSkill;
        private SkillController rivalSkill;

        /// <summary>ノートのレーン情報</summary>
        private NoteLaneSettingList laneSettings = null;
        public NoteLaneSettingList LaneSettings
        {
            get { return laneSettings; }
        }

        /// <summary>
        /// Player and rival each get their own Instantiate copy of the same loaded sheet, so the
        /// two loops can switch sheets and change note types independently.
        /// </summary>
        private NotesSheet playerNoteSheet = null;
        private NotesSheet rivalNoteSheet = null;
        /// <summary>
        /// Copies of the killer-trick sheet, which a team switches to during the other team's
        /// killer trick.
        /// </summary>
        private NotesSheet playerKillerTrickNoteSheet;
        private NotesSheet rivalKillerTrickNoteSheet;

        /// <summary>
        /// ChangeNoteSheet only accepts notes whose fade-in starts more than this many seconds
        /// after the current time, which leaves room for any long note already on screen to finish.
        /// </summary>
        public const float LongNoteMaxTime = 3.00f;

        /// <summary>
        /// Exclusive upper bound of the player spawn loop; it starts at the note count of the
        /// player sheet and changes to the new sheet's count on a sheet switch.
        /// </summary>
        private int playerNoteDataNum;
        /// <summary>
        /// Index of the next player note to look at; the spawn loop moves it to i + 1 after
        /// handling note i.
        /// </summary>
        public int PlayerCurrentNoteIndex { get; set; }
        private int rivalNoteDataNum;
        public int RivalCurrentNoteIndex { get; set; }

        /// <summary>
        /// Pool of player notes; a note is reused when IsIdle is true.
        /// </summary>
        private List<NotePresenter> playerNoteObjectList = new List<NotePresenter>();
        private List<NoteTrailController> playerNoteTrailControllerList = new List<NoteTrailController>();
        /// <summary>
        /// Pool of rival notes; these carry timing and judgement only and have no display object.
        /// </summary>
        private List<NoteTimeStateEvent> rivalNoteList = new List<NoteTimeStateEvent>();
        /// <summary>
        /// Tail IDs of rival long notes whose start has been spawned; during a pending sheet switch
        /// the rival loop still spawns these tails.
        /// </summary>
        private List<int> rivalLongEndNoteIDList = new List<int>();
        /// <summary>
        /// IDs of player notes that must end as Miss, filled when the head or a middle part of a
        /// long note is missed; an entry is removed when the note with that ID is consumed.
        /// </summary>
        private List<int> playerForceMissIDList = new List<int>();
        private List<int> rivalForceMissIDList = new List<int>();

        /// <summary>
        /// The field attribute in effect now; SetField and the killer-trick handling keep it in
        /// step with currentIdx.
        /// </summary>
        private FieldAttribute currentAttribute;
        public FieldAttribute CurrentAttribute
        {
            get { return currentAttribute; }
        }

        /// <summary>
        /// Index into evaluateManager.FieldAttributeDataList of the entry in effect now; SetField's
        /// subscription reads entry currentIdx + 1 to find the next change time.
        /// </summary>
        private int currentIdx;

        /// <summary>
        /// Fever chance in percent, summed over scheduled changes until a fever happens. Example:
        /// 10 at start plus 20 at the next change gives 30, and 30 * 100 = 3000 &gt;=
        /// Random.Range(0, 10000) holds for 3001 of the 10000 possible values.
        /// </summary>
        private int feverProb;

        /// <summary>
        /// Set to true when a fever is rolled; only SetField and ResetFieldAttribute set it back to
        /// false, so after one fever no further rolls are made.
        /// </summary>
        private bool onFever;

        /// <summary>
        /// True from the moment the battle state leaves Dance until it returns to Dance or to an
        /// after-killer-trick state; while true, scheduled attribute changes are skipped.
        /// </summary>
        public bool IsLockFieldAttribute { get; private set; }

        public float ScoreRateCondition
        {
            get { return evaluateManager.ScoreRateCondition; }
        }

        /// <summary>
        /// 攻撃属性の上書き用
        /// .ObserveEveryValueChangedで使用するため、publicで宣言.
        /// </summary>
        public static FieldAttribute OverwriteAttribute { private get; set; }

        /// <summary>
        /// スコアの取得
        /// </summary>
        /// <returns> スコアリザルト</returns>
        public ScoreData GetResultData()
        {
            return evaluateManager.GetResultData();
        }

        /// <summary>
        /// 描画開始
        /// </summary>
        public void Show()
        {
            // When DanceBattleMain.ShowUI is false nothing is shown, neither icons nor notes.
            if (!DanceBattleMain.ShowUI)
                return;

            ShowTapIcons();
            danceBattleUI.Show();
            ShowNotes();
        }

        /// <summary>
        /// BpmUIのリセット
        /// フェードで消えていくので、幕引くまでにリセットすれば「ぱっ」と消える
        /// </summary>
        public void ResetBpmUI()
        {
            bpmUI.Reset();
        }

        /// <summary>
        /// タップアイコン描画開始
        /// </summary>
        public void ShowTapIcons()
        {
            evaluateManager.ShowTapIcons();
            bpmUI.Show();
        }

        /// <summary>
        /// ノート描画開始
        /// </summary>
        private void ShowNotes()
        {
            // Only notes in use are shown; idle pooled notes stay hidden until they are activated.
            IEnumerable<NotePresenter> activeNotes = playerNoteObjectList.Where(note => !note.IsIdle);
            foreach (var note in activeNotes)
            {
                note.ShowNote();
            }

            // Trails count as in use while IsBusy is true, from the long note's head until the
            // trail is released.
            IEnumerable<NoteTrailController> busyTrailNote = playerNoteTrailControllerList.Where(note => note.IsBusy);
            foreach (var trailNote in busyTrailNote)
            {
                trailNote.Show();
            }
        }

        /// <summary>
        /// 描画停止
        /// </summary>
        public void Hide()
        {
            // Unlike ForceHide, this goes through evaluateManager.HideTapIcons and
            // danceBattleUI.Hide instead of the force variants.
            HideTapIcons();
            danceBattleUI.Hide();
            HideNotes();
        }

        /// <summary>
        /// 強制的に描画を停止する
        /// </summary>
        public void ForceHide()
        {
            // Same steps as Hide, but it calls the Force variants of the evaluate manager and the
            // UI.
            evaluateManager.ForceHide();
            bpmUI.Hide();
            danceBattleUI.ForceHide();
            HideNotes();
        }

        /// <summary>
        /// タップアイコン描画停止
        /// </summary>
        public void HideTapIcons()
        {
            evaluateManager.HideTapIcons();
            bpmUI.Hide();
        }

        /// <summary>
        /// ノート描画停止
        /// </summary>
        private void HideNotes()
        {
            IEnumerable<NotePresenter> activeNotes = playerNoteObjectList.Where(note => !note.IsIdle);
            foreach (var note in activeNotes)
            {
                note.HideNote();
            }

            IEnumerable<NoteTrailController> busyTrailNote = playerNoteTrailControllerList.Where(note => note.IsBusy);
            foreach (var trailNote in busyTrailNote)
            {
                trailNote.Hide();
            }
        }

        /// <summary>
        /// スキルを使用して必殺技スコアを更新する
        /// </summary>
        /// <param name="teamID">更新するチーム</param>
        public void AddKillerTrickScore(TeamID teamID)
        {
            // Adds the killer-trick score to the score of the calculator that belongs to the given
            // team.
            evaluateManager.CalculatorManager.Calculator(teamID).AddKillerTrickScoreToScore();
        }

        /// <summary>
        /// Pre-creates the note pools so that spawning can reuse existing objects; trail objects
        /// wait for Init, because they need the lane positions.
        /// </summary>
        void Start()
        {
            for (var i = 0; i < initNoteCreateNum; i++)
            {
                NoteTimeStateEvent noteData = CreateNote();
                rivalNoteList.Add(noteData);
            }

            for (var i = 0; i < initNoteCreateNum; i++)
            {
                NotePresenter noteObject = CreateNoteObject();
                playerNoteObjectList.Add(noteObject);
            }
        }

        /// <summary>
        /// ノーツレーン設定の読み込み
        /// </summary>
        public void Init()
        {
            // The OnNext handler keeps the loaded asset and the OnCompleted handler uses it, so
            // the trails and the tap manager are always set up after laneSettings is assigned.
            AssetLoader.LoadAsObservable<NoteLaneSettingList>(AssetPath.LaneSettlingList).Subscribe(_asset =>
            {
                laneSettings = _asset;
            }, () =>
            {
                for (var i = 0; i < initNoteLineCreateNum; i++)
                {
                    NoteTrailController noteObject = CreateNoteTrailObject();
                    playerNoteTrailControllerList.Add(noteObject);
                }

                // Passes the auto-play flag through, so the tap manager knows whether input is
                // read or notes are judged automatically.
                evaluateManager.InitTapManager(LaneSettings, DanceBattleUtility.DanceBattle.StageData.IsAutoPlay);

                isLoadedLaneSettings = true;
            }).AddTo(this.gameObject);

            LoadNoteSheet(() =>
            {
                // Both counts come from the player copy; the rival copy is made from the same
                // loaded asset.
                playerNoteDataNum = rivalNoteDataNum = playerNoteSheet.NoteDataList.Count;
                danceBattleUI.Init();

                bpmUI.Init(playerNoteSheet.Bpm);

                // The base note score depends on the total number of notes in the normal sheet.
                evaluateManager.SetBaseNoteScore(playerNoteDataNum);

                var playerSkillData = DanceBattleUtility.DanceBattle.StageData.PlayerTeamDeck.Actors[0].SkillData;
                var rivalSkillData = DanceBattleUtility.DanceBattle.StageData.RivalTeamDeck.Actors[0].SkillData;
                
                // Skill controllers on this GameObject; each team's controller is found below by
                // its TeamID.
                var skillControllers = GetComponents<SkillController>();
                // The scene held a skill controller a team on this object, joined to its team's calculator.
                if (skillControllers.Length == 0)
                {
                    skillControllers = new[] {
                        GetComponent<SkillController>().Join(TeamID.Player, evaluateManager.CalculatorManager.Calculator(TeamID.Player)),
                        gameObject.AddComponent<SkillController>().Join(TeamID.Rival, evaluateManager.CalculatorManager.Calculator(TeamID.Rival)) };
                }

                // First throws if no controller has TeamID.Player, so a controller for a team with
                // a skill must be present by this point.
                if (playerSkillData != null && playerSkillData.SkillId > 0)
                {
                    playerSkill = skillControllers.First(skillController => skillController.TeamID == TeamID.Player);
                    playerSkill.Init(DanceBattleUtility.DanceBattle.StageData.PlayerTeamDeck.Actors[0].CharacterID,
                        new SkillData(playerSkillData.SkillId,
                            playerSkillData.SkillName,
                            (SkillType) playerSkillData.SkillType,
                            playerSkillData.SkillEffect,
                            (Timing) playerSkillData.TriggerTiming,
                            (Condition) playerSkillData.TriggerCondition,
                            playerSkillData.TriggerConditionValue,
                            (Timing) playerSkillData.EffectTiming,
                            playerSkillData.EffectTime,
                            playerSkillData.EffectConditions,
                            playerSkillData.EffectConditionValues));
                }

                // Same setup as the player's, using the rival deck's first actor and its skill
                // data.
                if (rivalSkillData != null && rivalSkillData.SkillId > 0)
                {
                    rivalSkill = skillControllers.First(skillController => skillController.TeamID == TeamID.Rival);
                    rivalSkill.Init(DanceBattleUtility.DanceBattle.StageData.RivalTeamDeck.Actors[0].CharacterID,
                        new SkillData(rivalSkillData.SkillId,
                            rivalSkillData.SkillName,
                            (SkillType) rivalSkillData.SkillType,
                            rivalSkillData.SkillEffect,
                            (Timing) rivalSkillData.TriggerTiming,
                            (Condition) rivalSkillData.TriggerCondition,
                            rivalSkillData.TriggerConditionValue,
                            (Timing) rivalSkillData.EffectTiming,
                            rivalSkillData.EffectTime,
                            rivalSkillData.EffectConditions,
                            rivalSkillData.EffectConditionValues));
                }

                // Set last, after the skills are set up, so IsReady does not report a half-built
                // state.
                isLoadedNoteSheet = true;
            });

            // Where plus Take(1) runs this block only the first time IsStartRP becomes true;
            // SetField runs before the note loops start.
            DanceBattleUtility.DanceBattle.IsStartRP
                .Where(f => f).Take(1).Subscribe(f =>
                {
                    // SetField must run before PlayRhythmGame so that the field attribute and
                    // evaluation are started when notes begin to spawn.
                    SetField();
                    evaluateManager.ShowTapIcons();
                    bpmUI.Show();
                    PlayRhythmGame();
                }).AddTo(this.gameObject);
        }

        /// <summary>
        /// スコアを0に戻す(チュートリアルでの開始時に使用)
        /// </summary>
        public void ResetScore()
        {
            evaluateManager.ResetScore(TeamID.Player);
            evaluateManager.ResetScore(TeamID.Rival);
        }

        /// <summary>
        /// コンボを0に戻す(チュートリアルで使用)
        /// </summary>
        public void ResetCombo()
        {
            evaluateManager.ResetCombo(TeamID.Player);
            evaluateManager.ResetCombo(TeamID.Rival);
        }

        /// <summary>
        /// チュートリアル用のノートトレイル初期化
        /// </summary>
        public void ResetNoteTrail()
        {
            if (playerNoteTrailControllerList != null)
            {
                foreach (var item in playerNoteTrailControllerList)
                {
                    item.ResetForTutorial();
                }
            }
        }

        /// <summary>
        /// フィールド属性のリセット（チュートリアル用）
        /// </summary>
        public void ResetFieldAttribute()
        {
            var musicAttributeList = DanceBattleUtility.DanceBattle.StageData.MusicAttributeArray;

            evaluateManager.ResetFields(musicAttributeList);

            this.currentIdx = 0;

            this.feverProb = musicAttributeList[0].FeverProbability;

            this.currentAttribute = musicAttributeList[0].FieldAttribute;

            this.onFever = false;
        }

        /// <summary>
        /// フィールド属性を設定
        /// </summary>
        private void SetField()
        {
            // The stage's MusicAttributeArray holds the scheduled field changes; entry 0 is the
            // attribute at the start.
            var musicAttributeArray = DanceBattleUtility.DanceBattle.StageData.MusicAttributeArray;
            // Array.Clone makes a shallow copy of the original schedule, taken before any fever or
            // killer-trick entries are inserted; it is used later to look up the default attribute
            // for a given time.
            var defaultAttibutes = (FieldAttributeData[])musicAttributeArray.Clone();
            var musicAttributeArrayNum = musicAttributeArray.Length;

            // 初期フィールド設定
            currentIdx = 0;
            // Starts from entry 0 of the schedule with its own fever chance.
            feverProb = musicAttributeArray[currentIdx].FeverProbability;
            currentAttribute = musicAttributeArray[currentIdx].FieldAttribute;

            // From here on evaluateManager.FieldAttributeDataList holds the working schedule that
            // is read and changed below.
            evaluateManager.InitSetFields(musicAttributeArray);

            this.onFever = false;

            // A reference to the working list, used inside both subscriptions below.
            List<FieldAttributeData> musicAttributeList = this.evaluateManager.FieldAttributeDataList;

            // TakeWhile ends this subscription once the elapsed time reaches LimitTime, so no
            // further attribute changes or progress updates happen after that.
            DanceBattleUtility.DanceBattle.ElapsedTimeRP
                .TakeWhile(_t => DanceBattleUtility.DanceBattle.LimitTime > _t).Subscribe(_t =>
                {
                    // 曲属性の変更
                    if (!this.IsLockFieldAttribute && musicAttributeList.Count > this.currentIdx + 1)
                    {
                        // At most one scheduled change is applied per tick; if several change
                        // times have already passed, the next ones are applied on later ticks.
                        if (_t > musicAttributeList[currentIdx + 1].ChangeTime)
                        {
                            this.currentIdx++;

                            // Starts as the current attribute, so if no branch changes it, the
                            // attribute stays the same.
                            var nextAttr = currentAttribute;

                            // While a fever is active, no roll is made and the scheduled attribute
                            // is used directly.
                            if (!this.onFever)
                            {
                                this.feverProb += musicAttributeList[this.currentIdx].FeverProbability;

                                // Random.Range with integers leaves out the upper bound, so the
                                // value is 0 to 9999 and a chance of 100 or more always hits.
                                if (this.feverProb * 100 >= UnityEngine.Random.Range(0, 10000))
                                {
                                    nextAttr = FieldAttribute.Fever;
                                    // A fever resets the summed chance to zero.
                                    this.feverProb = 0;
                                    var evaluateData = this.evaluateManager.FieldAttributeDataList[this.currentIdx];
                                    // The schedule entry is replaced with a Fever entry that keeps
                                    // the same change time, so later lookups in the list see the
                                    // fever.
                                    this.evaluateManager.FieldAttributeDataList[this.currentIdx] = new FieldAttributeData(evaluateData.ChangeTime, nextAttr, 0);
                                    this.onFever = true;
                                }
                                else
                                {
                                    nextAttr = musicAttributeList[this.currentIdx].FieldAttribute;
                                }
                            }
                            else
                            {
                                nextAttr = musicAttributeList[this.currentIdx].FieldAttribute;
                            }

                            // The evaluate manager is told only when the attribute actually
                            // changes, so two scheduled entries in a row with the same attribute
                            // cause no extra update.
                            if (this.currentAttribute != nextAttr)
                            {
                                this.currentAttribute = nextAttr;
                                this.evaluateManager.SetFieldAttribute(this.currentIdx);
                            }
                        }
                    }

                    // Called on every tick before LimitTime, whether or not the attribute changed.
                    this.evaluateManager.UpdateProgress(_t);
                }).AddTo(this.gameObject);

            // 必殺技管理
            var prevState = DanceBattleState.Dance;
            // Remembers across state changes whether a killer-trick booking inserted an overwrite
            // entry; lockFieldAttribute then holds the attribute to put back.
            bool overWrite = false;
            var lockFieldAttribute = FieldAttribute.Active;
            this
                .ObserveEveryValueChanged(_ => DanceBattleMain.CurrentState)
                .Subscribe(_state =>
            {
                // ObserveEveryValueChanged emits when the polled state changes; the first
                // non-Dance state locks the field schedule.
                if (!this.IsLockFieldAttribute && _state != DanceBattleState.Dance)
                {
                    this.IsLockFieldAttribute = true;
                }
                else
                {
                    // 必殺技から戻った時のリセット
                    if (this.IsLockFieldAttribute && (_state == DanceBattleState.Dance
                            || _state == DanceBattleState.AfterPlayerKillerTrick
                            || _state == DanceBattleState.AfterRivalKillerTrick))
                    {
                        // On return from a killer trick, idx becomes the last entry of the
                        // original schedule whose change time has passed; that entry's attribute
                        // is the one to restore.
                        var elapsedTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                        var idx = this.currentIdx;
                        // The loop starts from currentIdx and keeps the last match, so if no
                        // entry's change time has passed, idx keeps the current index.
                        for (var i = 0; i < defaultAttibutes.Length; i++)
                        {
                            if (elapsedTime >= defaultAttibutes[i].ChangeTime)
                            {
                                idx = i;
                            }
                        }

                        // Without a booked overwrite, the default attribute for the current time
                        // is restored; with one, the attribute from before the overwrite is
                        // restored.
                        if (!overWrite)
                        {
                            // The restore entry starts at the current time and has a fever chance
                            // of zero.
                            var data = new FieldAttributeData(elapsedTime, defaultAttibutes[idx].FieldAttribute, 0);
                            // idx is searched again in the working list, which can have more
                            // entries than the original because of inserted entries.
                            for (var i = 0; i < musicAttributeList.Count; i++)
                            {
                                if (elapsedTime >= musicAttributeList[i].ChangeTime)
                                {
                                    idx = i;
                                }
                            }

                            // Inserting after the last passed entry keeps the list in time order.
                            // Example: change times 0, 30, 60 and an elapsed time of 45 give idx
                            // 1, so the new entry goes in at index 2 and the 60 entry moves to
                            // index 3, where it is still the next scheduled change.
                            this.currentIdx = idx + 1;
                            this.evaluateManager.InsertFieldAttribute(this.currentIdx, data);
                            this.currentAttribute = data.FieldAttribute;
                            this.evaluateManager.SetFieldAttribute(this.currentIdx);
                            this.evaluateManager.UpdateProgress(elapsedTime);
                        }
                        else if (overWrite)
                        {
                            var data = new FieldAttributeData(elapsedTime, lockFieldAttribute, 0);
                            for (var i = 0; i < musicAttributeList.Count; i++)
                            {
                                if (elapsedTime >= musicAttributeList[i].ChangeTime)
                                {
                                    idx = i;
                                }
                            }

                            this.currentIdx = idx + 1;
                            this.evaluateManager.InsertFieldAttribute(this.currentIdx, data);
                            this.currentAttribute = data.FieldAttribute;
                            this.evaluateManager.SetFieldAttribute(this.currentIdx);
                            this.evaluateManager.UpdateProgress(elapsedTime);
                        }

                        // Both flags are cleared, so scheduled changes resume on the next tick and
                        // the next booking starts again.
                        overWrite = false;
                        this.IsLockFieldAttribute = false;
                    }
                    else if (this.IsLockFieldAttribute && 
                             _state == DanceBattleState.BookingKillerTrick)
                    {
                        // The overwrite applies only when the booked state follows directly after
                        // one of the prepare states, as recorded in prevState.
                        if (prevState == DanceBattleState.BookingPlayerKillerTrickPrepare ||
                            prevState == DanceBattleState.BookingRivalKillerTrickPrepare)
                        {
                            // If the current attribute already equals the overwrite, nothing is
                            // inserted and overWrite stays false.
                            if (this.CurrentAttribute != OverwriteAttribute)
                            {
                                overWrite = true;
                                lockFieldAttribute = this.CurrentAttribute;

                                var elapsedTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                                var overwriteData = new FieldAttributeData(elapsedTime, OverwriteAttribute, 0);
                                // The overwrite entry goes right after the current entry, so it
                                // takes effect at the current elapsed time.
                                this.currentIdx++;
                                this.evaluateManager.InsertFieldAttribute(this.currentIdx, overwriteData);
                                this.evaluateManager.SetFieldAttribute(this.currentIdx);
                                this.evaluateManager.UpdateProgress(elapsedTime);
                            }
                        }
                    }
                }

                // Recorded after every emission so that the booking check above can see the state
                // that came before.
                prevState = _state;
            }).AddTo(this.gameObject);

            // Evaluation starts only after both subscriptions are in place.
            this.evaluateManager.StartEvaluate();
        }

        /// <summary>
        /// 譜面の読み込み
        /// </summary>
        /// <param name="onCompleted">読み込み完了後に呼ぶメソッド</param>
        private void LoadNoteSheet(Action onCompleted)
        {
            // NotesSheetName is used when it is set; when it is null, the dance cutscene name is
            // used for the sheet's root path.
            var sheetPath =
                string.Format(AssetPath.NoteSheetRootFormat,
                    DanceBattleUtility.DanceBattle.StageData.NotesSheetName ??
                    DanceBattleUtility.DanceBattle.StageData.DanceCutscene);
            // The normal sheet uses difficulty + 1 and the killer-trick sheet difficulty + 2.
            // Example: difficulty 0 gives file numbers 1 and 2.
            var rhythmNoteSheet = string.Format(AssetPath.NoteSheetFormat, ((int) DanceBattleUtility.DanceBattle.StageData.Difficulty) + 1);
            var killerTrickSheet = string.Format(AssetPath.NoteSheetFormat, ((int) DanceBattleUtility.DanceBattle.StageData.Difficulty) + 2);

            // Counts the outstanding loads; each completion lowers it, and onCompleted runs when
            // it reaches zero, whichever load finishes last.
            var cnt = 2;

            AssetLoader.LoadAsObservable<NotesSheet>(sheetPath, rhythmNoteSheet).Subscribe(_sheet =>
            {
                // Two separate copies are made, one for each team, before the loaded asset is
                // unloaded.
                playerNoteSheet = Instantiate(_sheet);
                rivalNoteSheet = Instantiate(_sheet);

                if (_sheet != null)
                {
                    // The source asset is unloaded once copied; only the Instantiate copies are
                    // used from here on.
                    Resources.UnloadAsset(_sheet);
                }
            }, () =>
            {
                // Collecting right after the unload frees the memory of the source asset.
                GC.Collect();

                cnt--;
                if (cnt == 0 && onCompleted != null)
                {
                    onCompleted();
                }
            }).AddTo(this.gameObject);

            AssetLoader.LoadAsObservable<NotesSheet>(sheetPath, killerTrickSheet).Subscribe(_sheet =>
            {
                playerKillerTrickNoteSheet = Instantiate(_sheet);
                rivalKillerTrickNoteSheet = Instantiate(_sheet);

                if (_sheet != null)
                {
                    Resources.UnloadAsset(_sheet);
                }
            }, () =>
            {
                GC.Collect();

                cnt--;
                if (cnt == 0 && onCompleted != null)
                {
                    onCompleted();
                }
            }).AddTo(this.gameObject);
        }

        private void PlayRhythmGame()
        {
            PlayerNotes();
            RivalNotes();
        }

        private void PlayerNotes()
        {
            // Starts from the first note of the normal sheet; lane geometry and fade time are read
            // once, when the loop starts.
            PlayerCurrentNoteIndex = 0;
            float startScale = LaneSettings.StartScaleRate;
            float endScale = LaneSettings.EndScaleRate;
            float fadeTime = LaneSettings.FadeTime;

            // Local to this loop: IDs of notes that must be auto-judged because they belong to a
            // long note whose start was auto-judged.
            var idListForKillerTrick = new List<int>();
            Action<NoteTimeStateEvent> setEvaluateTarget =
                (note) => { evaluateManager.SetNoteToPlayer(note); };

            // Used by onNoteEnd and CheckInvalidNote below, both of which run after this point.
            if (playerForceMissIDList == null)
                playerForceMissIDList = new List<int>();
            
            // Called when a player note ends: the judgement goes to the score, and a missed long
            // head or middle part marks the rest of that long note as Miss and releases its trail.
            Action<EvaluateType, NoteData> onNoteEnd = (evaluateType, noteData) =>
            {
                evaluateManager.Calc(TeamID.Player, evaluateType, noteData.NoteLaneType);
                if (evaluateType == EvaluateType.Miss)
                {
                    // A missed LongStart or LongPassing adds its child and tail to the force-miss
                    // list, so those notes end as Miss when spawned or when checked while active.
                    if (noteData.NoteType == NoteType.LongStart || noteData.NoteType == NoteType.LongPassing)
                    {
                        AddForceMissIDList(noteData.LongChildID);
                        AddForceMissIDList(noteData.TailNoteID);
                        ReleasePlayerTrailNote(noteData.TailNoteID);
                    }
                }
            };

            // Changed to the other sheet's list on a sheet switch; the loop below always reads
            // from this list.
            var useNoteList = playerNoteSheet.NoteDataList;

            // True after a switch to the killer-trick sheet has been prepared or applied;
            // changeNotePrepared means a switch has been computed but not applied yet.
            bool isRivalKillerTrick = false;
            bool changeNotePrepared = false;
            int changeNoteID = -1;
            int changeNoteListNum = -1;
            float lastLongEndTime = 0.00f;

            // Runs every tick: it first moves the sheet-switch state along, then spawns every note
            // whose fade-in time has been reached.
            DanceBattleUtility.DanceBattle.ElapsedTimeRP.Subscribe(t =>
            {
                // When the player starts thinking, a switch to the killer-trick sheet is computed
                // once; it is applied only when RivalKillerTrickPrepare arrives.
                if (DanceBattleMain.CurrentState == DanceBattleState.PlayerThinkOnTime &&
                    !isRivalKillerTrick)
                {
                    changeNoteID = PlayerCurrentNoteIndex;
                    changeNoteListNum = playerNoteDataNum;
                    changeNotePrepared = ChangeNoteSheet(ref changeNoteID,
                        ref changeNoteListNum,
                        playerKillerTrickNoteSheet,
                        lastLongEndTime,
                        fadeTime);
                    isRivalKillerTrick = true;
                }
                else if (DanceBattleMain.CurrentState == DanceBattleState.RivalKillerTrickPrepare &&
                         isRivalKillerTrick && changeNotePrepared)
                {
                    // Applies the prepared switch: a new list, a new start index and count, and
                    // force-miss IDs from the old sheet are dropped because those IDs do not
                    // belong to the new sheet.
                    useNoteList = playerKillerTrickNoteSheet.NoteDataList;
                    playerForceMissIDList.Clear();
                    PlayerCurrentNoteIndex = changeNoteID;
                    playerNoteDataNum = changeNoteListNum;
                    changeNotePrepared = false;
                }
                else if (DanceBattleMain.CurrentState == DanceBattleState.AfterRivalKillerTrick &&
                         isRivalKillerTrick && !changeNotePrepared)
                {
                    // After the rival's killer trick, a switch back to the normal sheet is
                    // computed, again starting after the latest spawned long-note end.
                    changeNoteID = PlayerCurrentNoteIndex;
                    changeNoteListNum = playerNoteDataNum;
                    changeNotePrepared = ChangeNoteSheet(ref changeNoteID,
                        ref changeNoteListNum,
                        playerNoteSheet,
                        lastLongEndTime,
                        fadeTime);
                    isRivalKillerTrick = false;
                }
                else if (DanceBattleMain.CurrentState != DanceBattleState.AfterRivalKillerTrick &&
                         !isRivalKillerTrick)
                {
                    // In any other state, a prepared switch back to the normal sheet is applied.
                    if (changeNotePrepared)
                    {
                        useNoteList = playerNoteSheet.NoteDataList;
                        playerForceMissIDList.Clear();
                        PlayerCurrentNoteIndex = changeNoteID;
                        playerNoteDataNum = changeNoteListNum;
                        changeNotePrepared = false;
                    }
                }
                else if (DanceBattleMain.IsBookingKillerTrickPrepare &&
                         isRivalKillerTrick)
                {
                    // Reached only while the killer-trick flag is set and a booking-prepare state
                    // is active: the flag and any pending switch are dropped.
                    isRivalKillerTrick = false;
                    changeNotePrepared = false;
                }

                // Within one tick, holds the first tutorial Same note spawned; later Same notes in
                // that tick are set as its Sibling.
                NotePresenter lastNote = null;

                // The loop runs from the saved index, so each note is handled once unless a sheet
                // switch resets the index.
                for (int i = PlayerCurrentNoteIndex; i < playerNoteDataNum; i++)
                {
                    var noteData = useNoteList[i];
                    
                    // The list must be sorted by StartTime, because the first note not yet due
                    // stops the loop. Example: with fadeTime 1.5, a note with StartTime 10 is
                    // spawned once t reaches 8.5.
                    if (noteData.StartTime - fadeTime > t)
                    {
                        break;
                    }
                    
                    // While a switch is pending, new notes are skipped; only tails of long notes
                    // with a busy trail are spawned, so long notes already on screen can finish.
                    if (DanceBattleMain.CurrentState == DanceBattleState.PlayerThinkOnTime ||
                        DanceBattleMain.CurrentState == DanceBattleState.AfterRivalKillerTrick)
                    {
                        if (changeNotePrepared &&
                            !playerNoteTrailControllerList.Any(trailNote => trailNote.TailNoteID == noteData.ID))
                        {
                            PlayerCurrentNoteIndex = i + 1;
                            continue;
                        }
                    }

                    // Reuses an idle pooled note; a note created here is not added to
                    // playerNoteObjectList.
                    var note = playerNoteObjectList.FirstOrDefault(n => n.IsIdle);
                    if (note == null)
                    {
                        note = CreateNoteObject();
                    }

                    // The enum's hash code is used as the lane index into
                    // laneSettings.SettingList, so the settings must be in the same order as the
                    // NoteLaneType values.
                    int laneIndex = noteData.NoteLaneType.GetHashCode();

                    // チュートリアル中で「同時押しレーン」の場合
                    if (!User.User.IsTutorialEnd && noteData.NoteType == NoteType.Same)
                    {
                        // レーンを繋げる
                        if (lastNote == null)
                        {
                            lastNote = note;
                        }
                        else
                        {
                            lastNote.Sibling = note;
                        }
                        // 今生成したノートの次番をNULL初期化
                        note.Sibling = null;
                    }

                    // Set runs before any End call, so onNoteEnd gets this note's data even when
                    // the note is ended right away.
                    note.Set(noteData, onNoteEnd);

                    // 強制ミス対象のノートはここで弾く
                    if (playerForceMissIDList.Contains(noteData.ID))
                    {
                        // The note ends as Miss without being shown, and its ID is used up so the
                        // miss is counted once.
                        note.End(EvaluateType.Miss);
                        playerForceMissIDList.Remove(noteData.ID);
                        
                        PlayerCurrentNoteIndex = i + 1;
                        continue;
                    }

                    // Tracks the latest end time of a spawned long-note tail; ChangeNoteSheet only
                    // takes notes that end after it.
                    if (noteData.NoteType == NoteType.LongEnd && noteData.EndTime > lastLongEndTime)
                    {
                        lastLongEndTime = noteData.EndTime;
                    }
                    
                    // While the rival is thinking, during the player's own killer trick, or for
                    // parts of a long note that was auto-judged, the note is judged at once
                    // instead of being shown.
                    if (DanceBattleMain.CurrentState == DanceBattleState.RivalThinkOnTime ||
                        DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing ||
                        idListForKillerTrick.Contains(noteData.ID))
                    {
                        // Without auto-play these notes count as Perfect; with auto-play they
                        // count as OK.
                        if (!DanceBattleUtility.DanceBattle.StageData.IsAutoPlay)
                        {
                            note.End(EvaluateType.Perfect);
                        }
                        else
                        {
                            note.End(EvaluateType.OK);
                        }
                        
                        if (idListForKillerTrick.Contains(noteData.ID))
                        {
                            idListForKillerTrick.Remove(noteData.ID);
                        }
                        
                        // An auto-judged long head or middle part passes its child and tail IDs
                        // on, so the rest of the long note is also auto-judged even if the state
                        // changes before they spawn.
                        if (noteData.NoteType == NoteType.LongStart ||
                            noteData.NoteType == NoteType.LongPassing)
                        {
                            if (!idListForKillerTrick.Contains(noteData.LongChildID))
                            {
                                idListForKillerTrick.Add(noteData.LongChildID);
                            }
                            if (!idListForKillerTrick.Contains(noteData.TailNoteID))
                            {
                                idListForKillerTrick.Add(noteData.TailNoteID);
                            }
                        }
                        
                        // The index moves past the note on every path, including this one and the
                        // continue paths above.
                        PlayerCurrentNoteIndex = i + 1;
                        continue;
                    }
                    
                    // Lets an active note check, and use up, a force-miss entry that was added
                    // after it was spawned.
                    note.CheckInvalidNote =
                        id =>
                        {
                            var result = playerForceMissIDList.Contains(id);
                            if (result)
                            {
                                playerForceMissIDList.Remove(id);
                            }
                            return result;
                        };
                    
                    // Moves the note from the lane's start position to its end position over
                    // fadeTime, scaling from startScale to endScale.
                    note.Active(laneSettings.SettingList[laneIndex].StartPos,
                        laneSettings.SettingList[laneIndex].EndPos,
                        startScale,
                        endScale,
                        fadeTime,
                        setEvaluateTarget);

                    // A long head takes an idle trail, or creates one, and becomes its head; the
                    // matching tail is attached when the LongEnd note spawns.
                    if (noteData.NoteType == NoteType.LongStart)
                    {
                        NoteTrailController trailNote = playerNoteTrailControllerList.FirstOrDefault(trail => !trail.IsBusy);
                        if (trailNote == null)
                            trailNote = CreateNoteTrailObject();

                        trailNote.SetHeadNote(note);
                    }
                    else if (noteData.NoteType == NoteType.LongEnd)
                    {
                        // A tail with no busy trail for its ID is still spawned as a note, just
                        // without a trail link.
                        NoteTrailController trailNote = playerNoteTrailControllerList.FirstOrDefault(trail => trail.IsBusy && trail.TailNoteID == noteData.ID);
                        if (trailNote != null)
                        {
                            trailNote.SetTailNote(note);
                        }
                    }

                    PlayerCurrentNoteIndex = i + 1;
                }
            }).AddTo(this.gameObject);
        }

        public void ShowPlayerIcons(bool defaultShow)
        {
            danceBattleUI.ShowPlayerIcons(defaultShow);
        }

        public void SetPlayerKillerTrick()
        {
        }

        /// <summary>
        /// Drops every pending forced miss for the player, so notes already marked are judged
        /// normally.
        /// </summary>
        public void ClearPlayerForceIDList()
        {
            playerForceMissIDList.Clear();
        }

        /// <summary>
        /// Mirror of PlayerNotes for the rival, using event-only notes without display or trails;
        /// it switches sheets around the player's killer trick, and auto-judged notes always count
        /// as Perfect.
        /// </summary>
        private void RivalNotes()
        {
            RivalCurrentNoteIndex = 0;
            float startScale = LaneSettings.StartScaleRate;
            float endScale = LaneSettings.EndScaleRate;
            float fadeTime = LaneSettings.FadeTime;

            // Local to this loop: IDs of notes that must be auto-judged because they belong to a
            // long note whose start was auto-judged.
            var idListForKillerTrick = new List<int>();
            Action<NoteTimeStateEvent> setEvaluateTarget =
                (note) => { evaluateManager.SetNoteToRival(note); };

            if (rivalForceMissIDList == null)
                rivalForceMissIDList = new List<int>();
            // A missed rival long head or middle part marks its child and tail as Miss and removes
            // the tail from rivalLongEndNoteIDList.
            Action<EvaluateType, NoteData> onNoteEnd = (evaluateType, noteData) =>
            {
                evaluateManager.Calc(TeamID.Rival, evaluateType, noteData.NoteLaneType);
                if (evaluateType == EvaluateType.Miss)
                {
                    if (noteData.NoteType == NoteType.LongStart || noteData.NoteType == NoteType.LongPassing)
                    {
                        // Unlike the tail ID, the child ID is added without a duplicate check.
                        rivalForceMissIDList.Add(noteData.LongChildID);

                        if (!rivalForceMissIDList.Contains(noteData.TailNoteID))
                            rivalForceMissIDList.Add(noteData.TailNoteID);

                        // Found only when the tail ID is in the list; it is removed so that a
                        // pending sheet switch no longer spawns that tail.
                        var endNoteID = rivalLongEndNoteIDList.FirstOrDefault(id => id == noteData.TailNoteID);
                        if (endNoteID != default(int))
                            rivalLongEndNoteIDList.Remove(endNoteID);
                    }
                }
            };

            // Changed to the other sheet's list on a sheet switch, as in PlayerNotes.
            var useNoteList = rivalNoteSheet.NoteDataList;

            bool isPlayerKillerTrick = false;
            bool changeNotePrepared = false;
            int changeNoteID = -1;
            int changeNoteListNum = -1;
            float lastLongEndTime = 0.00f;

            // Per-tick loop with the same steps as the player's: switch state first, then spawn
            // the notes that are due.
            DanceBattleUtility.DanceBattle.ElapsedTimeRP.Subscribe(t =>
            {
                if (DanceBattleMain.CurrentState == DanceBattleState.RivalThinkOnTime &&
                    !isPlayerKillerTrick)
                {
                    changeNoteID = RivalCurrentNoteIndex;
                    changeNoteListNum = rivalNoteDataNum;
                    changeNotePrepared = ChangeNoteSheet(ref changeNoteID,
                        ref changeNoteListNum,
                        rivalKillerTrickNoteSheet,
                        lastLongEndTime,
                        fadeTime);
                    isPlayerKillerTrick = true;
                }
                else if (DanceBattleMain.CurrentState == DanceBattleState.PlayerKillerTrickPrepare &&
                         isPlayerKillerTrick && changeNotePrepared)
                {
                    useNoteList = rivalKillerTrickNoteSheet.NoteDataList;
                    rivalForceMissIDList.Clear();
                    RivalCurrentNoteIndex = changeNoteID;
                    rivalNoteDataNum = changeNoteListNum;
                    changeNotePrepared = false;
                }
                else if (DanceBattleMain.CurrentState == DanceBattleState.AfterPlayerKillerTrick &&
                         isPlayerKillerTrick && !changeNotePrepared)
                {
                    changeNoteID = RivalCurrentNoteIndex;
                    changeNoteListNum = rivalNoteDataNum;
                    changeNotePrepared = ChangeNoteSheet(ref changeNoteID,
                        ref changeNoteListNum,
                        rivalNoteSheet,
                        lastLongEndTime,
                        fadeTime);
                    isPlayerKillerTrick = false;
                }
                else if (DanceBattleMain.CurrentState != DanceBattleState.AfterPlayerKillerTrick &&
                         !isPlayerKillerTrick)
                {
                    if (changeNotePrepared)
                    {
                        useNoteList = rivalNoteSheet.NoteDataList;
                        rivalForceMissIDList.Clear();
                        RivalCurrentNoteIndex = changeNoteID;
                        rivalNoteDataNum = changeNoteListNum;
                        changeNotePrepared = false;
                    }
                }
                else if (DanceBattleMain.IsBookingKillerTrickPrepare &&
                         isPlayerKillerTrick)
                {
                    isPlayerKillerTrick = false;
                    changeNotePrepared = false;
                }

                // Same loop bound and break rule as the player loop: notes must be sorted by
                // StartTime.
                for (int i = RivalCurrentNoteIndex; i < rivalNoteDataNum; i++)
                {
                    var noteData = useNoteList[i];

                    // A note is due once t reaches StartTime minus fadeTime.
                    if (noteData.StartTime - fadeTime > t)
                    {
                        break;
                    }
                    
                    if (DanceBattleMain.CurrentState == DanceBattleState.RivalThinkOnTime ||
                        DanceBattleMain.CurrentState == DanceBattleState.AfterPlayerKillerTrick)
                    {
                        // While a switch is pending, only tails listed in rivalLongEndNoteIDList
                        // are spawned; the rival has no trails to look up.
                        if (changeNotePrepared &&
                            !rivalLongEndNoteIDList.Any(id => id == noteData.ID))
                        {
                            RivalCurrentNoteIndex = i + 1;
                            continue;
                        }
                    }

                    // Reuses an idle event; one created here is not added to rivalNoteList.
                    var note = rivalNoteList.FirstOrDefault(n => n.IsIdle);
                    if (note == null)
                    {
                        note = CreateNote();
                    }

                    int laneIndex = noteData.NoteLaneType.GetHashCode();

                    // Set runs before the force-miss check so that the Miss reaches onNoteEnd with
                    // this note's data.
                    note.Set(noteData, onNoteEnd);

                    // A marked note ends as Miss right away and its ID is removed from the list.
                    if (rivalForceMissIDList.Contains(noteData.ID))
                    {
                        note.End(EvaluateType.Miss);
                        rivalForceMissIDList.Remove(noteData.ID);
                        RivalCurrentNoteIndex = i + 1;
                        continue;
                    }
                    
                    if (noteData.NoteType == NoteType.LongEnd && noteData.EndTime > lastLongEndTime)
                    {
                        lastLongEndTime = noteData.EndTime;
                    }
                    
                    // The rival's notes are auto-judged while the player thinks, during the
                    // rival's own killer trick, or when carried over from an auto-judged long
                    // head.
                    if (DanceBattleMain.CurrentState == DanceBattleState.PlayerThinkOnTime ||
                        DanceBattleMain.IsRivalKillerTrickPrepareOrDoing ||
                        idListForKillerTrick.Contains(noteData.ID))
                    {
                        // Always Perfect for the rival; there is no auto-play branch as in
                        // PlayerNotes.
                        note.End(EvaluateType.Perfect);
                        
                        if (idListForKillerTrick.Contains(noteData.ID))
                        {
                            idListForKillerTrick.Remove(noteData.ID);
                        }
                        
                        if (noteData.NoteType == NoteType.LongStart ||
                            noteData.NoteType == NoteType.LongPassing)
                        {
                            if (!idListForKillerTrick.Contains(noteData.LongChildID))
                            {
                                idListForKillerTrick.Add(noteData.LongChildID);
                            }

                            if (!idListForKillerTrick.Contains(noteData.TailNoteID))
                            {
                                idListForKillerTrick.Add(noteData.TailNoteID);
                            }
                        }

                        RivalCurrentNoteIndex = i + 1;
                        continue;
                    }
                    
                    // Lets an active rival note check, and use up, a force-miss entry added after
                    // it spawned.
                    note.CheckInvalidNote =
                        id =>
                        {
                            var result = rivalForceMissIDList.Contains(id);
                            if (result)
                            {
                                rivalForceMissIDList.Remove(id);
                            }
                            return result;
                        };
                    
                    note.Active(laneSettings.SettingList[laneIndex].StartPos,
                        laneSettings.SettingList[laneIndex].EndPos,
                        startScale,
                        endScale,
                        fadeTime,
                        setEvaluateTarget);
                    
                    // The tail ID is recorded so that a pending switch still spawns the tail of
                    // this long note.
                    if (noteData.NoteType == NoteType.LongStart)
                    {
                        rivalLongEndNoteIDList.Add(noteData.TailNoteID);
                    }
                    
                    RivalCurrentNoteIndex = i + 1;
                }
            }).AddTo(this.gameObject);
        }

        public void SetRivalKillerTrick()
        {
        }

        /// <summary>
        /// Drops every pending forced miss for the rival.
        /// </summary>
        public void ClearRivalForceIDList()
        {
            rivalForceMissIDList.Clear();
        }

        /// <summary>
        /// Works out where to continue in another sheet: it finds the lowest-ID note that ends
        /// after the last spawned long tail and fades in more than LongNoteMaxTime from now, then
        /// fixes note types so the new sheet starts cleanly on each lane. It returns false and
        /// leaves both ref values unchanged when no such note exists.
        /// </summary>
        private bool ChangeNoteSheet(ref int changeNoteIndex,
                                     ref int noteNum,
                                     NotesSheet changeNoteSheet,
                                     float lastLongEndTime,
                                     float fadeTime)
        {
            // Now, plus the fade time and the LongNoteMaxTime margin, sets the earliest note that
            // can be switched to.
            float currentTime = DanceBattleUtility.DanceBattle.ElapsedTime;
            int laneNum = LaneSettings.SettingList.Length;

            // Example: now 20 and fadeTime 1.5 mean a note needs a StartTime above 24.5 (20 + 1.5
            // + 3) to be taken.
            List<NoteData> prepareNote = changeNoteSheet.NoteDataList.Where(note => note.EndTime > lastLongEndTime
            && note.StartTime - fadeTime - currentTime > LongNoteMaxTime).ToList();
            // FindMin picks the candidate with the smallest ID, which becomes the new start point.
            NoteData minIdNoteData = prepareNote.FindMin(note => note.ID);
            if (minIdNoteData != null)
            {
                // The start index is ID - 1, which assumes IDs start at 1 and match list
                // positions. Example: ID 41 gives index 40.
                changeNoteIndex = minIdNoteData.ID - 1;
                // The loop bound becomes the whole new sheet; the caller's count from the old
                // sheet is replaced.
                noteNum = changeNoteSheet.NoteDataList.Count;
            }
            else
                return false;

            // Only candidates at or after this ID are checked for their lane's first note below.
            int changeNoteID = minIdNoteData.ID;

            // For each lane, the first candidate in list order is adjusted, so the first note on a
            // lane never depends on a note before the switch point.
            for (int i = 0; i < laneNum; i++)
            {
                NoteLaneType laneType = LaneSettings.SettingList[i].LaneType;
                // A lane with no candidate is skipped.
                var noteData = prepareNote.FirstOrDefault(note => note.ID >= changeNoteID
                && note.NoteLaneType == laneType);
                // A middle part of a long note becomes a head, so the long note starts properly in
                // the new sheet.
                if (noteData == null)
                    continue;
                else if (noteData.NoteType == NoteType.LongPassing)
                    noteData.ChangeNoteType(NoteType.LongStart);
                else if (noteData.NoteType == NoteType.LongEnd || noteData.NoteType == NoteType.Same)
                {
                    // A tail or Same note keeps the Same type only if another candidate on a
                    // different lane ends at the same time; otherwise it becomes a Single.
                    bool resultNote = false;
                    var lastNote = changeNoteSheet.NoteDataList.Last();
                    // The search walks IDs from the switch point to the last note's ID and stops
                    // at the first match.
                    for (int id = changeNoteID; id <= lastNote.ID; id++)
                    {
                        var note = prepareNote.FirstOrDefault(_note => _note.ID == id);

                        // Mathf.Approximately compares the end times, so small float differences
                        // still count as simultaneous.
                        resultNote = note != null
                            && note.NoteLaneType != laneType
                            && note.ID != noteData.ID
                            && Mathf.Approximately(note.EndTime, noteData.EndTime);
                        if (resultNote)
                            break;
                    }

                    // ChangeNoteType changes the sheet's note data in place, so the new type is
                    // seen when the loop spawns this note.
                    if (!resultNote)
                        noteData.ChangeNoteType(NoteType.Single);
                    else
                        noteData.ChangeNoteType(NoteType.Same);
                }
            }

            // true means changeNoteIndex and noteNum now point into changeNoteSheet.
            return true;
        }

        /// <summary>
        /// Avoids duplicate entries; each ID in the list is used up once by a spawn or a
        /// CheckInvalidNote call.
        /// </summary>
        public void AddForceMissIDList(int noteID)
        {
            if (!playerForceMissIDList.Contains(noteID))
                playerForceMissIDList.Add(noteID);
        }

        /// <summary>
        /// Releases the busy trail waiting for this tail and returns whether one was found.
        /// </summary>
        public bool ReleasePlayerTrailNote(int tailNoteID)
        {
            NoteTrailController trailNote = playerNoteTrailControllerList.FirstOrDefault(trail => trail.IsBusy && trail.TailNoteID == tailNoteID);
            if (trailNote != null)
            {
                trailNote.ReleaseTrail();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rival notes are plain events with no display object, hence Init(null).
        /// </summary>
        private NoteTimeStateEvent CreateNote()
        {
            var newNote = new NoteTimeStateEvent();
            newNote.Init(null);

            return newNote;
        }

        /// <summary>
        /// Builds a player note with its own display object, created hidden and parented under this
        /// manager until it is activated.
        /// </summary>
        private NotePresenter CreateNoteObject()
        {
            var newNote = new NotePresenter();
            // Each pooled note gets its own instance of the prefab; OnDestroy destroys these
            // display objects.
            var displayObject = Instantiate(notePrefab);
            displayObject.Init();
            displayObject.gameObject.SetActive(false);
            // Parenting to this GameObject keeps the pooled display objects grouped under the
            // manager.
            displayObject.transform.SetParent(this.gameObject.transform);
            newNote.Init(displayObject);

            return newNote;
        }

        /// <summary>
        /// Needs laneSettings to be loaded, because each trail gets the start and end positions of
        /// every lane in SettingList order.
        /// </summary>
        private NoteTrailController CreateNoteTrailObject()
        {
            var newNoteTrail = Instantiate(noteTrailPrefab);
            // The two arrays are in lane order, matching the lane index used when notes are
            // activated.
            newNoteTrail.Init(LaneSettings.SettingList.Select(setting => setting.StartPos).ToArray(),
                LaneSettings.SettingList.Select(setting => setting.EndPos).ToArray());

            newNoteTrail.gameObject.SetActive(false);
            newNoteTrail.transform.SetParent(this.gameObject.transform);

            return newNoteTrail;
        }

        /// <summary>
        /// Destroys the pooled display objects and trails, then drops the lists, sheets and lane
        /// settings.
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < rivalNoteList.Count; i++)
            {
                rivalNoteList[i] = null;
            }
            rivalNoteList.Clear();
            rivalNoteList = null;
            rivalLongEndNoteIDList.Clear();
            rivalLongEndNoteIDList = null;

            // Every entry in playerNoteObjectList has a display object, because CreateNoteObject
            // always sets one.
            for (int i = 0; i < playerNoteObjectList.Count; i++)
            {
                Destroy(this.playerNoteObjectList[i].DisplayObject.gameObject);
                playerNoteObjectList[i] = null;
            }
            playerNoteObjectList.Clear();
            playerNoteObjectList = null;

            for (int i = 0; i < playerNoteTrailControllerList.Count; i++)
            {
                Destroy(this.playerNoteTrailControllerList[i].gameObject);
                playerNoteTrailControllerList[i] = null;
            }
            playerNoteTrailControllerList.Clear();
            playerNoteTrailControllerList = null;

            laneSettings = null;

            playerNoteSheet = null;
            rivalNoteSheet = null;

            // Resetting the static team parameters makes the next access to PlayerRhythmParam or
            // RivalRhythmParam create new objects.
            playerRhythmParam = null;
            rivalRhythmParam = null;
        }
    }
}

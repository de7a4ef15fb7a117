/*
 * Judges rhythm-game notes for one team and passes each result to the note and to a tap effect. A
 * result comes either from tap input timing or from weighted random rolls. Notes are queued with
 * SetTarget, and Start subscribes a pass that runs on every LateUpdate. That pass routes to the
 * killer-trick, auto or manual judge, compacts the nulled entries and then advances the tap
 * trigger's state. Long notes are tracked through longTailNoteID and isRemoveChildAndEnd, which
 * persist across passes, so missing or releasing a long note also misses its remaining LongPassing
 * children and its LongEnd. StartTimingEvaluate is a separate loop driven by TimingAdjustment that
 * records signed tap offsets before running the same manual judge, and EvaluateProbability
 * supplies the auto rolls from a percentage table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using ValdeNor.DanceBattle.Note;
using ValdeNor.Menu;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// Holds the judging state for one team. While a pass runs, judged targetList entries are set
    /// to null rather than removed, so loop indexes stay valid; the list is compacted once at the
    /// end of the pass.
    /// </summary>
    public class EvaluateController
    {
        /// <summary>
        /// Input state read by the manual judge: idle, begin, hold, end and whether evaluation is
        /// enabled. After each manual pass it moves from begin to hold, or from end to reset.
        /// </summary>
        private DanceBattleTapTrigger tapTrigger;
        private TapEffect tapEffect;
        /// <summary>
        /// Probability table rolled in auto mode; SetAuto picks it from the player's or the rival's
        /// deck.
        /// </summary>
        private EvaluateProbability autoLevelItem;
        /// <summary>
        /// Every EvaluateType value in Enum.GetValues order; GetEvaluate pairs entry i with
        /// evaluateTimes[i].
        /// </summary>
        private EvaluateType[] evaluateTypes;
        /// <summary>
        /// Ascending judgement windows, in the same units as note times. The entry at Miss's
        /// underlying value minus one (an enum's GetHashCode returns its underlying value) is the
        /// outer range a tap must fall inside to be judged at all.
        /// </summary>
        private float[] evaluateTimes = new float[] { 0.05f, 0.1f, 0.25f, 0.5f };
        /// <summary>
        /// Notes open for judging, in the order SetTarget added them; judged entries stay null
        /// until the end-of-pass RemoveAll.
        /// </summary>
        private List<NoteTimeStateEvent> targetList = new List<NoteTimeStateEvent>(4);
        /// <summary>
        /// Press or release time used by the latest judgement, chosen by note type in
        /// GetEvaluateTapTime.
        /// </summary>
        private float evaluateTapTime;
        /// <summary>
        /// Set whenever an entry is nulled, so that the RemoveAll compaction runs only when needed.
        /// </summary>
        private bool isRemove;
        /// <summary>
        /// Pending request to Miss the remaining LongPassing children and the LongEnd of
        /// longTailNoteID. It is handled at the first live entry of the next pass, and that pass
        /// then stops.
        /// </summary>
        private bool isRemoveChildAndEnd;
        private bool isAuto;
        /// <summary>
        /// ID of the LongEnd of the long note in progress, compared with children's TailNoteID and
        /// with the end note's own ID; -1 means no long note is active.
        /// </summary>
        private int longTailNoteID = -1;
        /// <summary>
        /// Extra window per unit of AddtionalEvaluateWidthRate, added to every window in
        /// GetEvaluate.
        /// </summary>
        private float correctRate = 0.005558611f;
        /// <summary>
        /// Set when a killer-trick pass runs and cleared by the next ordinary pass; only the Rival
        /// condition reads it.
        /// </summary>
        private bool onTriggeredKillerTrick = false;
        /// <summary>
        /// Note type carried over from the previous pass, so the Passing effect can continue while
        /// a long note is held across frames.
        /// </summary>
        private NoteType prevNoteType;
        private TeamID teamID;
        private TeamRhythmParam rhythmParam;

        public EvaluateController(DanceBattleTapTrigger tapTrigger, TapEffect tapEffect)
        {
            this.evaluateTypes = System.Enum.GetValues(typeof(EvaluateType)).Cast<EvaluateType>().ToArray();
            this.tapTrigger = tapTrigger;
            this.tapEffect = tapEffect;
        }

        public int LongTailID { get { return longTailNoteID; } }

        public void Init()
        {
             if (tapEffect != null)
             {
                 tapEffect.Init();
             }
        }

        public void SetTarget(NoteTimeStateEvent target)
        {
            targetList.Add(target);
        }

        /// <summary>
        /// Reads the teamID stored by Start, so calling this before Start uses whatever teamID
        /// holds; any team other than Player reads the rival deck.
        /// </summary>
        public void SetAuto(bool isAuto)
        {
            this.isAuto = isAuto;

            if (isAuto)
            {
                if (teamID == TeamID.Player)
                    autoLevelItem = DanceBattleUtility.DanceBattle.StageData.PlayerTeamDeck.EvaluateProbability;
                else
                    autoLevelItem = DanceBattleUtility.DanceBattle.StageData.RivalTeamDeck.EvaluateProbability;
            }
        }

        public void Start(TeamID teamID, bool isAuto)
        {
            this.teamID = teamID;
            // A team that is neither Player nor Rival gets a null rhythm parameter.
            this.rhythmParam = teamID == TeamID.Player ? RhythmGameManager.PlayerRhythmParam : teamID == TeamID.Rival ? RhythmGameManager.RivalRhythmParam : null;

            SetAuto(isAuto);

            // Runs once per LateUpdate; TakeWhile completes the subscription once the battle
            // object is gone or the ending demo state is reached.
            Observable.EveryLateUpdate().TakeWhile(_ => DanceBattleUtility.DanceBattle != null && DanceBattleMain.CurrentState != DanceBattleState.EndingDemo)
            .Subscribe(_ => {
                // A paused frame skips judging and also leaves the tap trigger state unchanged.
                if (DanceBattleUtility.DanceBattle.IsPause)
                    return;

                // Because && binds tighter than ||, the !onTriggeredKillerTrick test applies only
                // to the Rival clause; the Player clause runs OnKillerTrick on every frame its
                // condition holds.
                if ((teamID == TeamID.Player && (DanceBattleMain.CurrentState == DanceBattleState.RivalThinkOnTime || DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing))
                || (teamID == TeamID.Rival && (DanceBattleMain.CurrentState == DanceBattleState.PlayerThinkOnTime || DanceBattleMain.IsRivalKillerTrick) && !onTriggeredKillerTrick))
                {
                    onTriggeredKillerTrick = true;
                    OnKillerTrick();
                }
                else
                {
                    if (this.isAuto)
                        OnAutoPlay();
                    else
                        OnNormalPlay();

                    onTriggeredKillerTrick = false;
                }

                if (isRemove)
                {
                    targetList.RemoveAll(item => item == null);
                    isRemove = false;
                }

                // Only manual play advances the trigger: a release is cleared after it has been
                // judged, and a press becomes a hold, so IsBegin is seen by one judged pass.
                if (!this.isAuto)
                {
                    if (tapTrigger.IsEnd)
                        tapTrigger.ResetTrigger();
                    else if(tapTrigger.IsBegin)
                        tapTrigger.SetHold();
                }
            });
        }
        
        /// <summary>
        /// Timing-calibration loop. Each time TimingAdjustment's elapsed time changes while it is
        /// running, it records the signed offset of a fresh press against eligible tap notes, then
        /// judges normally using the player's rhythm parameters.
        /// </summary>
        public void StartTimingEvaluate()
        {
            rhythmParam = RhythmGameManager.PlayerRhythmParam;

            TimingAdjustment.ElapsedTimeRP.TakeWhile(_ => TimingAdjustment.IsStart).Subscribe(_ =>
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    var target = targetList[i];
                    var go = targetList[i].NoteData;

                    // Stops at the first note that cannot be judged now, the same gate
                    // OnNormalPlay uses.
                    if (tapTrigger.IsIdle || (!tapTrigger.IsEnableEvaluate && (go.NoteType == NoteType.Single || go.NoteType == NoteType.Same || go.NoteType == NoteType.LongStart)))
                        break;

                    if (tapTrigger.IsBegin)
                    {
                        if (go.NoteType == NoteType.Single || go.NoteType == NoteType.Same || go.NoteType == NoteType.LongStart)
                        {
                            float diff = target.DiffForEvaluateTime;
                            bool inEvaluateRange = evaluateTimes[EvaluateType.Miss.GetHashCode() - 1] >= Mathf.Abs(diff);

                            if (target.IsBusy && inEvaluateRange)
                            {
                                evaluateTapTime = GetEvaluateTapTime(go.NoteType);

                                // Signed, unlike the absolute value OnNormalPlay grades: a press
                                // 0.03 after EndTime records 0.03, and one 0.03 before records
                                // -0.03.
                                float evaTime = evaluateTapTime - go.EndTime;
                                TimingAdjustment.SetTimingDiff(evaTime);
                            }
                        }
                    }
                }

                // Runs after the offsets are recorded, so the same press then judges and removes
                // the note.
                OnNormalPlay();

                if (isRemove)
                {
                    targetList.RemoveAll(item => item == null);
                    isRemove = false;
                }

                // Only releases are cleared here; this loop never turns a press into a hold.
                if (!isAuto && tapTrigger.IsEnd)
                    tapTrigger.ResetTrigger();
            });
        }

        /// <summary>
        /// Clears every queued note without checking timing: player auto play gets OK for each
        /// note, and every other case gets Perfect.
        /// </summary>
        private void OnKillerTrick()
        {
            if (teamID == TeamID.Player)
            {
                // Each call schedules its own one-second effect reset, so repeated player passes
                // schedule repeated resets.
                Observable.Timer(System.TimeSpan.FromSeconds(1f)).Subscribe(_ =>
                {
                    if (tapEffect != null)
                        tapEffect.Reset();
                });
            }

            for (int i = 0; i < targetList.Count; i++)
            {
                var target = targetList[i];
                if (teamID == TeamID.Player && isAuto)
                    target.ReceiveEvaluate(EvaluateType.OK);
                else
                    target.ReceiveEvaluate(EvaluateType.Perfect);

                targetList[i] = null;
                isRemove = true;
                // Leaves the carried note type as a plain tap, so no Passing effect continues
                // after the trick.
                prevNoteType = NoteType.Single;
            }
        }

        /// <summary>
        /// Auto judge: each note whose just position has passed gets a result rolled from
        /// autoLevelItem, and the last note judged in the pass drives the tap effect.
        /// </summary>
        private void OnAutoPlay()
        {
            // Type and effect state of the last note judged in this pass; both stay None when
            // nothing was judged.
            var prevNote = NoteType.None;
            var prevState = TapEffect.State.None;

            for (int i = 0; i < targetList.Count; i++)
            {
                if (targetList[i] == null)
                    continue;

                var target = targetList[i];
                var noteData = targetList[i].NoteData;

                // A missed long note is cleaned up before anything else. Consecutive LongPassing
                // children of it are missed, then its LongEnd is missed, and the pass ends at the
                // first other note or right after the end.
                if (isRemoveChildAndEnd)
                {
                    if (noteData.NoteType == NoteType.LongPassing && noteData.TailNoteID == longTailNoteID)
                    {
                        targetList[i] = null;
                        isRemove = true;

                        target.ReceiveEvaluate(EvaluateType.Miss);

                        continue;
                    }
                    else if (noteData.NoteType == NoteType.LongEnd && noteData.ID == longTailNoteID)
                    {
                        targetList[i] = null;
                        isRemove = true;

                        target.ReceiveEvaluate(EvaluateType.Miss);
                    }

                    isRemoveChildAndEnd = false;
                    longTailNoteID = -1;

                    break;
                }

                if (target.IsPassedJustPos)
                {
                    // The roll is shifted by the team's extra width rate; see
                    // EvaluateProbability.GetEvaluate.
                    var evaluateType = autoLevelItem.GetEvaluate(rhythmParam.AddtionalEvaluateWidthRate);
                    prevNote = noteData.NoteType;

                    if (noteData.NoteType == NoteType.LongStart || noteData.NoteType == NoteType.LongPassing)
                    {
                        if (noteData.NoteType == NoteType.LongPassing)
                        {
                            // Rival long-note parts turn any non-Miss roll into Perfect, while the
                            // player's roll stands as rolled.
                            evaluateType = evaluateType == EvaluateType.Miss ? evaluateType : teamID == TeamID.Rival ? EvaluateType.Perfect : evaluateType;
                            prevState = GetState(evaluateType, noteData.NoteType);
                        }
                        else
                        {
                            prevState = GetState(evaluateType, noteData.NoteType);
                        }

                        // A Miss on a LongStart or on any LongPassing arms the cleanup of the rest
                        // of that long note for the next pass.
                        longTailNoteID = noteData.TailNoteID;
                        isRemoveChildAndEnd = evaluateType == EvaluateType.Miss;
                    }
                    else if (noteData.NoteType == NoteType.LongEnd)
                    {
                        evaluateType = evaluateType == EvaluateType.Miss ? evaluateType : teamID == TeamID.Rival ? EvaluateType.Perfect : evaluateType;
                        prevState = GetState(evaluateType, noteData.NoteType);

                        // Children of this end that are still queued take the end's result; they
                        // are nulled here and compacted with the rest.
                        for (int j = 0; j < targetList.Count; j++)
                        {
                            if (targetList[j] != null && targetList[j].NoteData != null && targetList[j].NoteData.TailNoteID == noteData.ID)
                            {
                                targetList[j].ReceiveEvaluate(evaluateType);
                                targetList[j] = null;
                            }
                        }

                        longTailNoteID = -1;
                    }
                    else if (noteData.NoteType == NoteType.Same)
                    {
                        prevState = GetState(evaluateType, noteData.NoteType);
                    }
                    else if (noteData.NoteType == NoteType.Single)
                    {
                        prevState = GetState(evaluateType, noteData.NoteType);
                    }

                    target.ReceiveEvaluate(evaluateType);
                    targetList[i] = null;
                    isRemove = true;
                }
            }

            if (tapEffect != null)
            {
                // Forces the Passing effect in three cases. The first is a LongStart carried from
                // the last pass with nothing judged now. The second is a carried LongPassing that
                // did not finish with a LongEnd here. The third is a LongPassing judged in this
                // pass.
                if ((prevNoteType == NoteType.LongStart && prevNote == NoteType.None && prevState == TapEffect.State.None)
                    || (prevNoteType == NoteType.LongPassing && prevNote != NoteType.LongEnd)
                    ||(prevNoteType == NoteType.LongPassing && longTailNoteID > 0
                    || prevNote == NoteType.LongPassing))
                {
                    prevState = TapEffect.State.Passing;
                    prevNoteType = NoteType.LongPassing;
                }

                tapEffect.PlayEffect(prevState, prevNote);
                
                // Remembers LongPassing while the long note continues, and LongStart when its
                // start was judged without a hit state. Otherwise it remembers the last judged
                // type.
                prevNoteType = (prevNoteType == NoteType.LongPassing && prevNote != NoteType.LongEnd || prevNote == NoteType.LongPassing)
                    ? NoteType.LongPassing : (prevNote == NoteType.LongStart && prevState == TapEffect.State.None) ? NoteType.LongStart : prevNote;
            }
        }
        
        /// <summary>
        /// Manual judge: walks targetList in order and judges the first eligible notes against the
        /// trigger's press, hold or release. Long-note state is carried across passes.
        /// </summary>
        private void OnNormalPlay()
        {
            // Index the loop visited last. After a break it points at the note the pass stopped
            // on, which the long-note settlement below misses if that note is a LongEnd.
            int removeLongNoteEndIdx = -1;
            var prevNote = NoteType.None;
            var prevState = TapEffect.State.None;

            for (int i = 0; i < targetList.Count; i++)
            {
                // Set before the null check, so skipped null entries still move the index.
                removeLongNoteEndIdx = i;

                if (targetList[i] == null)
                    continue;

                var target = targetList[i];
                var go = targetList[i].NoteData;
                
                // Notes that have faded out or were judged elsewhere are dropped; dropping a
                // LongStart arms the cleanup of its children and its end.
                if (target.IsEndFading || target.IsEvaluated)
                {
                    targetList[i] = null;
                    isRemove = true;

                    if (go != null && go.NoteType == NoteType.LongStart)
                    {
                        longTailNoteID = go.TailNoteID;
                        isRemoveChildAndEnd = true;
                    }
                }
                else
                {
                    if (go == null) continue;

                    // Same cleanup as the auto judge. It also tells the rhythm manager to force a
                    // miss and release the trail for the long note before ending the pass.
                    if (isRemoveChildAndEnd)
                    {
                        if (go.NoteType == NoteType.LongPassing && go.TailNoteID == longTailNoteID)
                        {
                            targetList[i] = null;
                            isRemove = true;

                            target.ReceiveEvaluate(EvaluateType.Miss);

                            continue;
                        }
                        else if (go.NoteType == NoteType.LongEnd && go.ID == longTailNoteID)
                        {
                            targetList[i] = null;
                            isRemove = true;

                            target.ReceiveEvaluate(EvaluateType.Miss);
                        }

                        if (DanceBattleUtility.DanceBattle != null)
                        {
                            DanceBattleUtility.DanceBattle.RhythmGameManager.AddForceMissIDList(longTailNoteID);

                            DanceBattleUtility.DanceBattle.RhythmGameManager.ReleasePlayerTrailNote(longTailNoteID);
                        }

                        isRemoveChildAndEnd = false;
                        longTailNoteID = -1;

                        break;
                    }

                    // Stops at the first note that cannot be judged now. That is either when there
                    // is no input, or when a tap-type note is reached after this pass has already
                    // used its press. As a result, later notes are never judged ahead of earlier
                    // ones.
                    if (tapTrigger.IsIdle || (!tapTrigger.IsEnableEvaluate && (go.NoteType == NoteType.Single || go.NoteType == NoteType.Same || go.NoteType == NoteType.LongStart)))
                        break;

                    EvaluateType evaluateType = EvaluateType.Miss;
                    prevNote = go.NoteType;

                    if (tapTrigger.IsBegin && (go.NoteType == NoteType.Single || go.NoteType == NoteType.Same || go.NoteType == NoteType.LongStart))
                    {
                        float diff = target.DiffForEvaluateTime;
                        // The gate uses the raw outer window, while GetEvaluate below widens each
                        // window by the team's rate.
                        bool inEvaluateRange = evaluateTimes[EvaluateType.Miss.GetHashCode() - 1] >= Mathf.Abs(diff);

                        if (target.IsBusy && inEvaluateRange)
                        {
                            evaluateTapTime = GetEvaluateTapTime(go.NoteType);

                            var evaTime = Mathf.Abs(go.EndTime - evaluateTapTime);
                            // With the windows above and a rate of 0, a press 0.08 from EndTime
                            // fails the first window, 0.05, and fits the second, 0.1, so it gets
                            // evaluateTypes[1].
                            evaluateType = GetEvaluate(evaTime);
                            target.ReceiveEvaluate(evaluateType);
                            targetList[i] = null;

                            isRemove = true;

                            // A missed LongStart arms the cleanup; any other result leaves the
                            // long note live with its tail ID recorded.
                            if (go.NoteType == NoteType.LongStart)
                            {
                                var forceRemove = (evaluateType == EvaluateType.Miss);
                                longTailNoteID = go.TailNoteID;
                                isRemoveChildAndEnd = forceRemove;
                                prevState = GetState(evaluateType, go.NoteType);
                            }
                            else
                            {
                                prevState = GetState(evaluateType, go.NoteType);
                            }
                        }
                    }
                    else if (tapTrigger.IsHold && (go.NoteType == NoteType.LongPassing || go.NoteType == NoteType.LongEnd))
                    {
                        // While the trigger is held, the effect stays in Passing even before a
                        // child note is reached.
                        prevState = TapEffect.State.Passing;

                        if (target.IsPassedJustPos)
                        {
                            // Only parts of the current long note are completed as Perfect once
                            // their just position passes.
                            if (go.TailNoteID == longTailNoteID || go.ID == longTailNoteID)
                            {
                                evaluateType = EvaluateType.Perfect;
                                target.ReceiveEvaluate(evaluateType);
                                targetList[i] = null;
                                isRemove = true;

                                if (go.NoteType == NoteType.LongEnd)
                                {
                                    prevState = GetState(evaluateType, go.NoteType);
                                    // Once the LongEnd is taken, the cleanup flag is raised with
                                    // longTailNoteID already set to -1.
                                    isRemoveChildAndEnd = true;
                                    longTailNoteID = -1;
                                }
                            }
                        }
                    }
                    else if (tapTrigger.IsEnd && (go.NoteType == NoteType.LongPassing || go.NoteType == NoteType.LongEnd))
                    {
                        // Releasing on any long-note part ends that long note; its remaining parts
                        // are missed through the cleanup path in later passes.
                        isRemoveChildAndEnd = true;

                        float diff = target.DiffForEvaluateTime;
                        bool inEvaluateRange = evaluateTimes[EvaluateType.Miss.GetHashCode() - 1] >= Mathf.Abs(diff);

                        if (target.IsBusy && inEvaluateRange)
                        {
                            evaluateTapTime = GetEvaluateTapTime(go.NoteType);
                            var evaTime = Mathf.Abs(go.EndTime - evaluateTapTime);
                            evaluateType = GetEvaluate(evaTime);
                            // Releases are graded pass or fail: any result inside the windows
                            // counts as Perfect.
                            if (evaluateType != EvaluateType.Miss) evaluateType = EvaluateType.Perfect;

                            prevState = GetState(evaluateType, go.NoteType);
                            target.ReceiveEvaluate(evaluateType);
                            targetList[i] = null;

                            // Releasing on the current LongEnd also misses its still-queued
                            // children directly.
                            if(go.NoteType == NoteType.LongEnd && go.ID == longTailNoteID)
                            {
                                for (int j = 0; j < targetList.Count; j++)
                                {
                                    if (targetList[j] != null && targetList[j].NoteData != null && targetList[j].NoteData.TailNoteID == go.ID)
                                    {
                                        targetList[j].ReceiveEvaluate(EvaluateType.Miss);
                                        targetList[j] = null;
                                    }
                                }

                                longTailNoteID = -1;
                            }
                        }
                        else
                        {
                            // A release outside the range, or on a note that is not busy, misses
                            // this part.
                            target.ReceiveEvaluate(EvaluateType.Miss);
                            targetList[i] = null;
                        }

                        isRemove = true;
                    }

                    // Runs for every live note examined, so one press judges at most one tap-type
                    // note; the gate above then stops the pass at the next one.
                    tapTrigger.SetDisableEvaluate();
                }
            }

            // Settles the active long note after the walk. If it is held and not failed, the
            // Passing effect continues. Otherwise, unless a press is in progress without a
            // failure, it forces the long note's miss, misses a LongEnd at the stop index and
            // clears the state.
            if (longTailNoteID != -1)
            {
                if (tapTrigger.IsHold && !isRemoveChildAndEnd)
                {
                    prevNoteType = NoteType.LongPassing;
                    prevState = TapEffect.State.Passing;
                }
                else if (!tapTrigger.IsBegin || isRemoveChildAndEnd)
                {
                    if (DanceBattleUtility.DanceBattle != null)
                    {
                        DanceBattleUtility.DanceBattle.RhythmGameManager.AddForceMissIDList(longTailNoteID);
                        DanceBattleUtility.DanceBattle.RhythmGameManager.ReleasePlayerTrailNote(longTailNoteID);
                    }

                    if (removeLongNoteEndIdx >= 0 && targetList.Count > removeLongNoteEndIdx)
                    {
                        if (targetList[removeLongNoteEndIdx] != null && targetList[removeLongNoteEndIdx].NoteData != null && targetList[removeLongNoteEndIdx].NoteData.NoteType == NoteType.LongEnd)
                        {
                            targetList[removeLongNoteEndIdx].ReceiveEvaluate(EvaluateType.Miss);
                            targetList[removeLongNoteEndIdx] = null;
                        }
                    }

                    isRemoveChildAndEnd = true;
                    isRemove = true;
                    prevState = TapEffect.State.None;
                    longTailNoteID = -1;
                    prevNoteType = NoteType.None;
                }
            }
            else if(prevNoteType == NoteType.LongPassing && longTailNoteID == -1)
            {
                prevNoteType = NoteType.None;
            }

            // Like the other uses, this skips the effect when no tapEffect was given.
            if (tapEffect != null)
                tapEffect.PlayEffect(prevState, prevNote);
        }

        /// <summary>
        /// Long-note parts are timed by the release, and every other note by the press.
        /// </summary>
        private float GetEvaluateTapTime(NoteType noteType)
        {
            if (noteType == NoteType.LongPassing || noteType == NoteType.LongEnd)
                return tapTrigger.TapEndTime;
            else
                return tapTrigger.TapBeginTime;
        }

        /// <summary>
        /// Returns the first type whose widened window covers diff, so with ascending windows the
        /// tightest match wins; a diff beyond every window falls through to Miss. Example: a rate
        /// of 2 widens the first window to 0.05 + 2 × 0.005558611 ≈ 0.0611, so a diff of 0.06
        /// returns evaluateTypes[0].
        /// </summary>
        private EvaluateType GetEvaluate(float diff)
        {
            for (int i = 0; i < evaluateTypes.Length; i++)
            {
                var widthCorrect = evaluateTimes[i] + rhythmParam.AddtionalEvaluateWidthRate * correctRate;

                if (widthCorrect >= diff)
                    return evaluateTypes[i];
            }

            return EvaluateType.Miss;
        }

        /// <summary>
        /// LongPassing always shows Passing; other notes map Perfect, Great and OK to the state of
        /// the same name, and any other result maps to None.
        /// </summary>
        private TapEffect.State GetState(EvaluateType evaluate, NoteType noteType = NoteType.None)
        {
            if (noteType == NoteType.LongPassing)
                return TapEffect.State.Passing;

            var result = TapEffect.State.None;

            switch (evaluate)
            {
                case EvaluateType.Perfect:
                    result = TapEffect.State.Perfect;
                    break;
                case EvaluateType.Great:
                    result = TapEffect.State.Great;
                    break;
                case EvaluateType.OK:
                    result = TapEffect.State.OK;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Drops the list and object references when the instance is finalized.
        /// </summary>
        ~EvaluateController()
        {
            for (int i = 0; i < targetList.Count; i++)
                targetList[i] = null;

            targetList.Clear();
            targetList = null;

            tapTrigger = null;
            autoLevelItem = null;
            rhythmParam = null;
        }
    }

    /// <summary>
    /// Weighted table of results for auto play: one Item per judgement type, each with its share
    /// out of fullRate.
    /// </summary>
    [System.Serializable]
    public class EvaluateProbability
    {
        [SerializeField]
        private RivalLevel level;
        [SerializeField]
        private List<Item> probabilityList;

        private int fullRate = 100; // 100 = 100%
        /// <summary>
        /// Points added to the roll for each unit of width rate.
        /// </summary>
        private int addProbabilitythreshold = 10;

        [System.Serializable]
        public class Item
        {
            [SerializeField]
            private EvaluateType evaluateType;
            [SerializeField]
            private int probability;

            public Item(EvaluateType type, int probability)
            {
                this.evaluateType = type;
                this.probability = probability;
            }

            public EvaluateType EvaluateType { get { return evaluateType; } }
            public int Probability { get { return probability; } set { probability = value; } }
        }
        
        public EvaluateProbability()
        {

        }

        /// <summary>
        /// Rebuilds the table from plain percentages. Entry i gets the EvaluateType whose
        /// underlying value is i + 1, so the array order follows the enum values starting at 1.
        /// </summary>
        public void Set(int[] evaluateProbabilities)
        {
            int count = evaluateProbabilities.Length;
            probabilityList = new List<Item>(count);

            for(int i=0; i<count; i++)
            {
                probabilityList.Add(new Item((EvaluateType)(i + 1), evaluateProbabilities[i]));
            }
        }

        /// <summary>
        /// Rolls 0 to 99 (Random.Range excludes the int maximum), shifts the roll, then walks the
        /// table from the top; each entry owns the band just below the bands the earlier entries
        /// took. Example with shares 30, 40, 20, 10: a roll of 75 is at least 70 and gives the
        /// first type, 50 is at least 30 and gives the second, and 5 falls through to the fourth. A
        /// roll below every band, possible when the shares sum to under 100, yields Miss.
        /// </summary>
        public EvaluateType GetEvaluate(int addWidthRate)
        {
            EvaluateType result = EvaluateType.Miss;
            var currentFullRate = fullRate;
            
            var randomSeed = Random.Range(0, fullRate);
            // A positive rate raises the roll and favors entries earlier in the list; a roll of
            // 100 or more always lands in the first entry when its share is not negative.
            var addWithRate = addWidthRate * addProbabilitythreshold;
            randomSeed += addWithRate;
            
            for (int i=0; i<probabilityList.Count; i++)
            {
                if (randomSeed >= currentFullRate - probabilityList[i].Probability)
                {
                    result = probabilityList[i].EvaluateType;
                    break;
                }

                currentFullRate -= probabilityList[i].Probability;
            }
            
            return result;
        }

        /// <summary>
        /// Clears the table and drops its reference when the instance is finalized.
        /// </summary>
        ~EvaluateProbability()
        {
            if (probabilityList != null)
            {
                for (int i = 0; i < probabilityList.Count; i++)
                    probabilityList[i] = null;

                probabilityList.Clear();
            }

            probabilityList = null;
        }
    }
}

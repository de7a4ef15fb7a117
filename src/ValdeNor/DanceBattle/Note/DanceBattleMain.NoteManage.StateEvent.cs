namespace ValdeNor.DanceBattle.Note
{
    using System;
    using UniRx;
    using UnityEngine;
    using ValdeNor.Menu;

    /// <summary>
    /// Runs one reusable note through its life: StartFade, Busy, an optional Evaluated, FinishFade,
    /// and back to Idle. Callers use Init to attach a display, Set to bind NoteData and the end
    /// callback, and Active or ActiveTimingNote to start the timers. During Busy, an outside judge
    /// calls ReceiveEvaluate. Timing follows the battle's ElapsedTimeRP or
    /// TimingAdjustment.ElapsedTimeRP, and elapsedTimeRP holds the seconds since the note's
    /// StartTime. Subclasses render through the virtual hooks, and End reports each result exactly
    /// once per activation.
    /// </summary>
    public class NoteTimeStateEvent
    {
        public NoteData NoteData { get; private set; }
        public NoteLaneType NoteLaneType { get { return this.NoteData.NoteLaneType; } }
        public bool IsIdle { get { return this.noteState == NoteState.Idle; } }
        public bool IsBusy { get { return this.noteState == NoteState.Busy; } }
        public bool IsEvaluated { get { return this.noteState == NoteState.Evaluated; } }
        public bool IsEndFading { get { return this.noteState == NoteState.FinishFade; } }
        /// <summary>
        /// Matches the states a Same note's partner waits for in NotePresenter.
        /// </summary>
        public bool IsEndState { get { return this.IsEvaluated || this.IsEndFading || this.IsIdle; } }
        /// <summary>
        /// Set to true once movement progress reaches 0.96666 of DurationTime. Cleared by Set and
        /// OnFinishFadeEnd.
        /// </summary>
        public bool IsPassedJustPos { get; private set; }

        /// <summary>
        /// Registers this note as the one to judge. Invoked when Busy begins.
        /// </summary>
        private Action<NoteTimeStateEvent> SetEvaluateTarget { get; set; }
        private Action<EvaluateType, NoteData> OnEndEvent { get; set; }
        private Vector3 startPos, endPos;
        private float startScaleRate, endScaleRate;
        private float fadeTime;

        protected NoteState noteState;

        /// <summary>
        /// Defaults to Miss and is set to Miss again by End and OnFinishFadeEnd, so an unjudged
        /// note reports Miss.
        /// </summary>
        protected EvaluateType evaluateType = EvaluateType.Miss;
        /// <summary>
        /// Copied before End clears evaluateType, so subclasses can still read the result after the
        /// reset.
        /// </summary>
        protected EvaluateType storedEvaluateType = EvaluateType.Miss;

        private FloatReactiveProperty elapsedTimeRP = new FloatReactiveProperty(0f);

        /// <summary>
        /// Called with the note ID on every tick. Returning true aborts the note as a Miss.
        /// </summary>
        public Func<int, bool> CheckInvalidNote { get; set; }

        public float DiffForEvaluateTime
        {
            // Positive before the just point and negative after it. For example, DurationTime 2.0
            // with 1.5 elapsed gives 0.5.
            get { return this.NoteData.DurationTime - this.elapsedTimeRP.Value; }
        }

        /// <summary>
        /// ターゲットのとなるオブジェクトじゃ無い場合は何もしない
        /// </summary>
        /// <param name="setNoteDisplayObj"></param>
        public void Init(BaseNoteDisplay setNoteDisplayObj = null)
        {
            // With no display, the object is left without one and OnInitialize is not called.
            if (setNoteDisplayObj != null)
            {
                OnInitialize(setNoteDisplayObj);
            }
        }

        protected virtual void OnInitialize(BaseNoteDisplay setNoteDisplayObj)
        {
        }

        public virtual void Set(NoteData noteData, Action<EvaluateType, NoteData> onNoteEnd)
        {
            this.IsPassedJustPos = false;
            this.NoteData = noteData;
            // Only the first callback is kept. Later Set calls change the data but report through
            // the original OnEndEvent.
            if (this.OnEndEvent == null)
            {
                this.OnEndEvent = onNoteEnd;
            }
        }

        // 通常動作関係
        public void Active(Vector3 start, Vector3 end, float startScaleRate, float endScaleRate, float fadeTime, Action<NoteTimeStateEvent> setEvaluateTarget)
        {
            // InitSetData runs on each activation, which restores fadeTime after an earlier
            // OnEvaluated doubled it.
            this.InitSetData(start, end, startScaleRate, endScaleRate, fadeTime);
            this.SetEvaluateTarget = setEvaluateTarget;
            this.Active();
        }

        private void InitSetData(Vector3 startPos, Vector3 endPos, float startScaleRate, float endScaleRate, float fadeTime)
        {
            this.startPos = startPos;
            this.endPos = endPos;
            this.startScaleRate = startScaleRate;
            this.endScaleRate = endScaleRate;
            this.fadeTime = fadeTime;
        }

        private void Active()
        {
            // The fade-in is timed from this moment, not from the note's StartTime.
            var startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
            float rate = 0f;
            var mov = this.endPos - this.startPos;
            var scaleRate = this.endScaleRate - this.startScaleRate;
            // LongPassing notes grow by only half the scale delta. For example, 0.2→1.0 gives a
            // delta of 0.4 instead of 0.8.
            if (this.NoteData.NoteType == NoteType.LongPassing)
            {
                scaleRate *= 0.5f;
            }
            // Busy lasts past the just point by one fade time. For example, DurationTime 2.0 and
            // fadeTime 0.5 end Busy at 2.5 s.
            var activeTime = this.NoteData.DurationTime + this.fadeTime;
            var durationRate = 1f / this.NoteData.DurationTime;
            var fadeRate = 1f / this.fadeTime;

            this.OnIdle(this.startPos);
            this.noteState = NoteState.StartFade;
            var time = 0f;
            bool isInvalidNote = false;

            // TakeWhile tests time from the previous tick, so the last OnStartFade can receive an
            // alpha slightly above 1. For example, with a fade of 0.5, ticks at 0.48 and 0.52 pass
            // alpha 1.04 before completion.
            DanceBattleUtility.DanceBattle.ElapsedTimeRP
            .TakeWhile(_ => this.fadeTime >= time && !isInvalidNote)
            .Subscribe(_ =>
            {
                time = DanceBattleUtility.DanceBattle.ElapsedTime - startTime;
                this.OnStartFade(time * fadeRate);

                isInvalidNote = CheckInvalidNote.Invoke(NoteData.ID);
            },
            () =>
            {
                if (!isInvalidNote)
                {
                    // フェードインが終了したので判定フェーズに入る
                    this.noteState = NoteState.Busy;

                    // Called after the state becomes Busy, so the judge sees a note that can be
                    // evaluated.
                    this.SetEvaluateTarget(this);

                    // Moves the note each time elapsedTimeRP changes. Progress reaches 1 at
                    // DurationTime (endPos) and keeps going past endPos afterwards.
                    var elapsedTimeDisposable = this.elapsedTimeRP.Where(__ => !isInvalidNote).Subscribe(e =>
                    {
                        isInvalidNote = CheckInvalidNote.Invoke(NoteData.ID);
                        if (isInvalidNote)
                        {
                            // Marks the note Evaluated without a judgement, which stops the busy
                            // timer below while leaving the result at Miss.
                            noteState = NoteState.Evaluated;
                            return;
                        }

                        rate = e * durationRate;
                        this.OnBusy(startPos + mov * rate, scaleRate * rate);
                        if (!this.IsPassedJustPos && rate >= 0.96666f)
                        {
                            this.IsPassedJustPos = true;
                        }
                    });

                    // The subscription above may already have set Evaluated. In that case the note
                    // ends at once as a Miss.
                    if (this.noteState != NoteState.Evaluated)
                    {
                        // From here on, elapsedTimeRP is measured from the sheet's StartTime, so a
                        // late activation does not shift the just point.
                        startTime = this.NoteData.StartTime;
                        // Stops when time runs out, when ReceiveEvaluate or the invalid check sets
                        // Evaluated, or when CheckInvalidNote fires.
                        DanceBattleUtility.DanceBattle.ElapsedTimeRP
                        .TakeWhile(__ => activeTime > this.elapsedTimeRP.Value && this.noteState != NoteState.Evaluated && !isInvalidNote)
                        .Do(__ => this.elapsedTimeRP.Value = DanceBattleUtility.DanceBattle.ElapsedTime - startTime,
                        () =>
                        {
                            // Saved before End resets evaluateType so that the subclass can use it
                            // in OnFinishFadeEnd.
                            this.storedEvaluateType = this.evaluateType;
                            if (this.noteState == NoteState.Evaluated)
                            {
                                // Called before End so subclasses read the real judgement. For a
                                // hit, it doubles fadeTime, which slows the fade-out.
                                this.OnEvaluated();
                            }
                            // An unjudged note that times out reaches here with evaluateType still
                            // Miss.
                            End(this.evaluateType);

                            // Stops movement updates before the fade-out so the note holds its
                            // last position.
                            elapsedTimeDisposable.Dispose();
                            elapsedTimeDisposable = null;

                            this.noteState = NoteState.FinishFade;
                            time = 0f;
                            // Restarts the fade clock for the fade-out phase.
                            startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                        })
                        .ContinueWith(__ => DanceBattleUtility.DanceBattle.ElapsedTimeRP)
                        .TakeWhile(__ => this.fadeTime > time)
                        .Subscribe(__ =>
                        {
                            time = DanceBattleUtility.DanceBattle.ElapsedTime - startTime;
                            // fadeRate still uses the original fadeTime. For a hit with fadeTime
                            // 0.5 doubled to 1.0, alpha starts at 2.0 and falls to 1.0 at 0.5 s.
                            OnFinishFade((fadeTime - time) * fadeRate);
                        }, OnFinishFadeEnd);
                    }
                    else
                    {
                        // Reached when the note became Evaluated before the busy timer started. It
                        // is closed immediately as a Miss.
                        elapsedTimeDisposable.Dispose();
                        elapsedTimeDisposable = null;
                        // ノートに近づくか早めに判定タイミングに入ったら
                        // 判定をミスで未評価にして次に備える
                        // この時、評価を行わずにEvaluatedステートにしているため
                        // 評価に従うフェードイン時間を出せないため
                        // 無理やりミスで判定する
                        End(EvaluateType.Miss);
                        // Forces alpha 0 and then resets to Idle without a timed fade-out.
                        OnFinishFade(0f);
                        OnFinishFadeEnd();
                    }
                }
                else
                {
                    // ノートに近づくか早めに判定タイミングに入ったら
                    // 判定をミスで未評価にして次に備える
                    // この時、評価を行わずにEvaluatedステートにしているため
                    // 評価に従うフェードイン時間を出せないため
                    // 無理やりミスで判定する
                    End(EvaluateType.Miss);
                    // The note was found invalid during fade-in, so Busy never started and
                    // SetEvaluateTarget was never called.
                    OnFinishFade(0f);
                    OnFinishFadeEnd();
                }
            });
        }

        public void ActiveTimingNote(Vector3 start, Vector3 end, float startScaleRate, float endScaleRate, float fadeTime, Action<NoteTimeStateEvent> setEvaluateTarget)
        {
            this.InitSetData(start, end, startScaleRate, endScaleRate, fadeTime);
            this.SetEvaluateTarget = setEvaluateTarget;
            this.ActiveTimingNote();
        }

        /// <summary>
        /// Follows the same phases as Active, but is driven by TimingAdjustment.ElapsedTimeRP. It
        /// has no invalid-note checks and chains the phases with ContinueWith. storedEvaluateType
        /// is not updated here.
        /// </summary>
        private void ActiveTimingNote()
        {
            var startTime = TimingAdjustment.ElapsedTimeRP.Value;

            float rate = 0f;
            var mov = this.endPos - this.startPos;
            var scaleRate = this.endScaleRate - this.startScaleRate;
            if (this.NoteData.NoteType == NoteType.LongPassing)
            {
                scaleRate *= 0.5f;
            }
            var activeTime = this.NoteData.DurationTime + this.fadeTime;
            var durationRate = 1f / this.NoteData.DurationTime;
            var fadeRate = 1f / this.fadeTime;

            this.OnIdle(this.startPos);
            this.noteState = NoteState.StartFade;
            var time = 0f;
            IDisposable elapsedTimeDisposable = null;

            // Each ContinueWith subscribes to the timer again once the previous phase completes,
            // so the phases run one after another.
            TimingAdjustment.ElapsedTimeRP
            .TakeWhile(_ => this.fadeTime >= time)
            .Do(_ =>
            {
                time = TimingAdjustment.ElapsedTimeRP.Value - startTime;
                this.OnStartFade(time * fadeRate);
            },
            () =>
            {
                this.noteState = NoteState.Busy;
                this.SetEvaluateTarget(this);
                // Subscribed when Busy begins. Disposed in the busy phase's completion before the
                // fade-out.
                elapsedTimeDisposable = this.elapsedTimeRP.Subscribe(e =>
                {
                    rate = e * durationRate;
                    this.OnBusy(startPos + mov * rate, scaleRate * rate);
                    if (!this.IsPassedJustPos && rate >= 0.96666f)
                    {
                        this.IsPassedJustPos = true;
                    }
                });
                // Measures the busy phase from the note's StartTime, as Active does.
                startTime = this.NoteData.StartTime;
            })
            .ContinueWith(_ => TimingAdjustment.ElapsedTimeRP)
            .TakeWhile(_ => activeTime > this.elapsedTimeRP.Value && !(noteState == NoteState.Evaluated))
            .Do(_ =>
            {
                // Updating elapsedTimeRP drives the movement subscription above.
                this.elapsedTimeRP.Value = TimingAdjustment.ElapsedTimeRP.Value - startTime;
            },
            () =>
            {
                // ReceiveEvaluate ends Busy early. Otherwise the phase ends at activeTime with a
                // Miss.
                if (this.noteState == NoteState.Evaluated)
                {
                    this.OnEvaluated();
                }
                End(this.evaluateType);

                elapsedTimeDisposable.Dispose();
                elapsedTimeDisposable = null;

                this.noteState = NoteState.FinishFade;
                time = 0f;
                startTime = TimingAdjustment.ElapsedTimeRP.Value;
            })
            .ContinueWith(_ => TimingAdjustment.ElapsedTimeRP)
            .TakeWhile(_ => this.fadeTime > time)
            .Subscribe(_ =>
            {
                time = TimingAdjustment.ElapsedTimeRP.Value - startTime;
                this.OnFinishFade((this.fadeTime - time) * fadeRate);
            }, OnFinishFadeEnd);
        }

        protected virtual void OnIdle(Vector3 pos)
        {
        }

        protected virtual void OnStartFade(float alpha)
        {
        }

        protected virtual void OnStartFadeEnd()
        {
        }

        protected virtual void OnBusy(Vector3 pos, float scaleRate)
        {
        }

        /// <summary>
        /// Successful hits fade out over twice the fade time. Misses keep the normal fade time.
        /// </summary>
        protected virtual void OnEvaluated()
        {
            if (this.evaluateType != EvaluateType.Miss)
            {
                this.fadeTime *= 2f;
            }
        }

        protected virtual void OnFinishFade(float alpha)
        {
        }

        /// <summary>
        /// Returns the object to Idle so it can be reused. storedEvaluateType is left unchanged.
        /// </summary>
        protected virtual void OnFinishFadeEnd()
        {
            this.elapsedTimeRP.Value = 0f;
            this.noteState = NoteState.Idle;
            this.evaluateType = EvaluateType.Miss;
            this.IsPassedJustPos = false;
        }

        public void End(EvaluateType evaluateType)
        {
            if (this.OnEndEvent != null)
            {
                this.OnEndEvent(evaluateType, this.NoteData);
            }
            // Clearing to Miss means a later End call without a new judgement reports Miss.
            this.evaluateType = EvaluateType.Miss;
        }

        /// <summary>
        /// The busy timer reads Evaluated on its next tick and stops, so the judgement takes effect
        /// one tick later.
        /// </summary>
        public void ReceiveEvaluate(EvaluateType evaluateType)
        {
            this.noteState = NoteState.Evaluated;
            this.evaluateType = evaluateType;
        }

        ~NoteTimeStateEvent()
        {
            this.NoteData = null;
            this.elapsedTimeRP.Dispose();
            this.elapsedTimeRP = null;
            this.OnEndEvent = null;
        }
    }

    /// <summary>
    /// Typed layer that keeps a display of type T. OnInitialize ignores any display of another
    /// type, so displayObject stays unset.
    /// </summary>
    public abstract class NoteTimeStateEvent<T> : NoteTimeStateEvent where T : BaseNoteDisplay
    {
        public T DisplayObject { get { return this.displayObject; } }
        protected T displayObject;

        protected NoteTimeStateEvent() { }

        protected override void OnInitialize(BaseNoteDisplay setNoteObj)
        {
            if (setNoteObj is T)
            {
                this.displayObject = setNoteObj as T;
                // Hidden until OnIdle activates it at activation time.
                this.displayObject.gameObject.SetActive(false);
            }
        }

        ~NoteTimeStateEvent()
        {
            this.displayObject = null;
        }
    }
}

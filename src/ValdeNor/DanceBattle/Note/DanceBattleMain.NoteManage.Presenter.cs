/*
 * Drives a note's visuals and feedback sounds by overriding the lifecycle hooks of
 * NoteTimeStateEvent, with a NoteDisplayController as the display. Set picks the sprite and
 * records whether UI is shown. The base class then calls the hooks as the note fades in, moves, is
 * judged and fades out, and the hooks pass position, scale or alpha on to the display. Sound
 * effects play in OnEvaluated while evaluateType still holds the judgement. The voice line waits
 * until the final fade ends and uses storedEvaluateType. While the tutorial is unfinished, a Same
 * note waits for its Sibling so that a single voice covers both notes.
 */
namespace ValdeNor.DanceBattle.Note
{
	using System;
    using UniRx;
    using UnityEngine;
    using CRI.Adx2;

    public class NotePresenter : NoteTimeStateEvent<NoteDisplayController>
    {
        public float FadeElapsedTime { get; private set; }
        /// <summary>
        /// Assigned from outside. Used only for Same notes to combine the two evaluations into one
        /// voice line.
        /// </summary>
        public NotePresenter Sibling { get; set; }
        /// <summary>
        /// Captured in Set from DanceBattleMain.ShowUI. When false, the note never becomes visible,
        /// but movement, judging and the end callback still run.
        /// </summary>
        private bool isShowNote = true;

        public override void Set(NoteData noteData, Action<EvaluateType, NoteData> onNoteEnd)
        {
            base.Set(noteData, onNoteEnd);
            this.isShowNote = DanceBattleMain.ShowUI;

            // The sprite id defaults to the note type's hash code. LongStart replaces it with 2 or
            // 5 depending on IsSame.
            int spriteId = this.NoteData.NoteType.GetHashCode();
            if (this.NoteData.NoteType == NoteType.LongStart)
            {
                if (this.NoteData.IsSame)
                {
                    spriteId = 2;
                }
                else
                {
                    spriteId = 5;
                }
            }
            // base.Set has already stored NoteData, so this uses the new note's type.
            this.displayObject.SetSprite(spriteId);
        }

        public void ShowNote()
        {
            // HideNote has no such check, so a hidden-UI note can still be forced transparent.
            if (!this.isShowNote) return;
            this.displayObject.SetNoteAlpha(1f);
        }

        public void HideNote()
        {
            this.displayObject.SetNoteAlpha(0f);
        }

        protected override void OnIdle(Vector3 pos)
        {
            base.OnIdle(pos);
            this.displayObject.SetPosition(pos);
            // Scale starts at zero and grows in OnBusy, so the note is invisible in size even
            // while active and fading in.
            this.displayObject.SetScale(Vector3.zero);

            if (this.isShowNote)
                this.displayObject.gameObject.SetActive(true);
        }

        protected override void OnStartFade(float alpha)
        {
            // Skips both the base hook and the alpha change, so the display keeps the state set in
            // OnIdle.
            if (!this.isShowNote) return;
            base.OnStartFade(alpha);
            this.displayObject.SetNoteAlpha(alpha);
        }

        protected override void OnBusy(Vector3 pos, float scaleRate)
        {
            base.OnBusy(pos, scaleRate);
            this.displayObject.SetPosition(pos);
            // scaleRate is the scale delta multiplied by progress, for example 0.8 × 0.5 = 0.4
            // halfway, not an absolute scale.
            this.displayObject.SetCorrectDefaultScale(scaleRate);
        }

        protected override void OnEvaluated()
        {
            base.OnEvaluated();
            // Runs after base.OnEvaluated, which may double fadeTime, and before End resets
            // evaluateType to Miss.
            PlayEvaluateSE();
        }

        protected override void OnFinishFade(float alpha)
        {
            if (!this.isShowNote) return;
            base.OnFinishFade(alpha);
            this.displayObject.SetNoteAlpha(alpha);
        }

        protected override void OnFinishFadeEnd()
        {
            // The voice is played only while the tutorial is not finished. Otherwise the method
            // just resets.
            if (!User.User.IsTutorialEnd)
            {
                // Notes ending more than 0.5 s late get no voice. For example, EndTime 10.0 and
                // elapsed 10.7 resets right away.
                if (DanceBattleUtility.DanceBattle != null && DanceBattleUtility.DanceBattle.ElapsedTime - this.NoteData.EndTime > 0.5f)
                {
                    base.OnFinishFadeEnd();
                    this.displayObject.Reset();
                    return;
                }
                else if (this.NoteData.NoteType == NoteType.Same)
                {
                    // Without a Sibling, a Same note plays no voice at all.
                    if (this.Sibling != null)
                    {
                        // Checks once per frame until the sibling is in an end state (FinishFade,
                        // Evaluated or Idle), then fires once. The reset below runs immediately,
                        // but storedEvaluateType survives it.
                        Observable
                        .IntervalFrame(1)
                        .Where(_ => this.Sibling.noteState == NoteState.FinishFade || this.Sibling.noteState == NoteState.Evaluated || this.Sibling.noteState == NoteState.Idle)
                        .Take(1)
                        .Subscribe(_ => 
                        {
                            // Casts to int and takes the larger value of the two stored
                            // evaluations.
                            this.PlayEvaluateVoice((EvaluateType)Mathf.Max((int)this.storedEvaluateType, (int)this.Sibling.storedEvaluateType));
                        });
                    }
                }
                else
                {
                    this.PlayEvaluateVoice(this.storedEvaluateType);
                }
            }

            // Resets the base state and the display after the voice is either scheduled or played.
            base.OnFinishFadeEnd();
            this.displayObject.Reset();
        }

        private void PlayEvaluateVoice(EvaluateType result)
        {
            // 4 is used for Miss and any other value not listed.
            int id = 4;
            switch (result)
            {
                case EvaluateType.Perfect:
                    id = 1;
                    break;

                case EvaluateType.Great:
                    id = 2;
                    break;

                case EvaluateType.OK:
                    id = 3;
                    break;
            }
            // D2 pads the id to two digits. For example, Perfect gives "VO_DECISION_C100_01".
            SoundUtility.PlayVoice(string.Format("VO_DECISION_C100_{0:D2}", id));
        }

        private void PlayEvaluateSE()
        {
            // Unlike the visual hooks, this reads the current DanceBattleMain.ShowUI rather than
            // the value captured in Set.
            if (!DanceBattleMain.ShowUI) return;

            // 特殊キー、ロングエンドなど既存の評価が存在しないものに関しては
            // 例外処理でここで制御
            if (this.NoteData.NoteType == NoteType.Single || this.NoteData.NoteType == NoteType.Same)
            {
                // PlayTypeSE plays nothing for Miss, so missed Single or Same notes are silent.
                this.PlayTypeSE(this.NoteData.NoteType);
            }

            else if (this.NoteData.NoteType == NoteType.LongStart && this.evaluateType != EvaluateType.Miss)
            {
                // A successful hold start plays the judgement sound and then starts the hold
                // sound.
                this.PlayTypeSE(this.NoteData.NoteType);
                NoteSoundManager.PlaySE(NoteSoundManager.HoldSELabel, this.NoteData.NoteType);
            }
            else if (this.NoteData.NoteType == NoteType.LongEnd && this.evaluateType != EvaluateType.Miss)
            {
                // Stops the hold sound before playing the end sound so that the two do not
                // overlap.
                NoteSoundManager.StopLongNoteSE();
                NoteSoundManager.PlaySE(NoteSoundManager.HoldEndSELabel, this.NoteData.NoteType);
            }
            else if (this.NoteData.NoteType == NoteType.LongPassing && this.evaluateType != EvaluateType.Miss)
            {
                NoteSoundManager.PlaySE(NoteSoundManager.HoldPassSELabel, this.NoteData.NoteType);
            }
            else if (this.NoteData.NoteType == NoteType.LongPassing || this.NoteData.NoteType == NoteType.LongEnd)
            {
                // A missed pass or end cuts the running hold sound without playing a replacement.
                if (this.evaluateType == EvaluateType.Miss)
                {
                    NoteSoundManager.StopLongNoteSE();
                }
            }
        }

        private void PlayTypeSE(NoteType noteType)
        {
            // Reads evaluateType, which is still the received judgement because End has not run
            // yet.
            switch (this.evaluateType)
            {
                case EvaluateType.Perfect:
                    NoteSoundManager.PlaySE(NoteSoundManager.PerfectSELabel, noteType);
                    break;

                case EvaluateType.Great:
                    NoteSoundManager.PlaySE(NoteSoundManager.GreatSELabel, noteType);
                    break;

                case EvaluateType.OK:
                    NoteSoundManager.PlaySE(NoteSoundManager.OKSELabel, noteType);
                    break;

                default:
                    break;
            }
        }
    }
}

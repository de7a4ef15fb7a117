/*
 * Applies a facial preset to an actor over an action's span, blending from the face left by the
 * previous action to this action's end face. On enter in either direction, SetFacialState applies
 * the preset and sets the blink part. It then hands the controller a began and an end state, or
 * only the end state when IsntInterpolate is set. Updates feed RunningTime / duration to
 * UpdateWeights, and exits pin the weight to 1 going forward or 0 in reverse. The end state is the
 * preset's state with per-part overrides. FacialTrack supplies the controller and a default face
 * for the first action.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.FacialModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// 顔の表情変更命令
    /// </summary>
    public sealed class ActorFacialAction : TimelineAction<ActorFacialController>
    {
        [FacialId]
        public int facialId = 0;

        public FacialPartID overridePresetFlag = 0;
        [FacialId]
        public int overrideEyePresetId = 0;
        [FacialId]
        public int overrideEyebrowPresetId = 0;
        [FacialId]
        public int overrideMouthPresetId = 0;
        [FacialId]
        public int overridePupilPresetId = 0;

        public FacialPartID overrideFlag = 0;
        public FacialState overrideState;

        public bool blinkOff = false;
        public bool IsntInterpolate = false;

        protected override void OnTerminate(ActorFacialController facial)
        {
            // Applies the end state when terminated while inactive but still playing, so
            // skipping on the first frame does not leave the face in its pre-action state.
            if (facial && !activeSelf && IsPlaying)
            {
                // 1fめでスキップした場合開始前のステートで終了してしまうので、継続フラグが立っていたら終了時のステートを適用する
                facial.SetState(GetEndState(facial));
            }

            base.OnTerminate(facial);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // 編集中等にアクティブにされた時、中間のステートを反映させる
            UpdateTime(m_parent.currentTime);
        }

        protected override void OnEnter(ActorFacialController facial)
        {
            SetFacialState(facial);
        }

        protected override void OnReverseEnter(ActorFacialController facial)
        {
            SetFacialState(facial);
        }

        protected override void OnExit(ActorFacialController facial)
        {
            if (!IsntInterpolate)
            {
                facial.UpdateWeights(1.0f);
            }
        }

        protected override void OnReverseExit(ActorFacialController facial)
        {
            if (!IsntInterpolate)
            {
                facial.UpdateWeights(0.0f);
            }
        }

        protected override void OnUpdated(ActorFacialController facial)
        {
            base.OnUpdated(facial);

            if (!IsntInterpolate)
            {
                // Progress through the action drives the blend; for duration 2 and RunningTime 0.5
                // the weight is 0.25.
                facial.UpdateWeights(RunningTime / duration);
            }
        }

        private void SetFacialState(ActorFacialController facial)
        {
            // An unknown facialId logs an error and leaves the controller untouched.
            var preset = facial.Preset[facialId];
            if (preset == null)
            {
                Debug.LogErrorFormat("Preset[{0}] not found.", facialId);
                return;
            }

            // 各パーツのウェイトを変更する
            facial.SetPreset(preset, 0f, false);

            // 瞬きの挙動はブレンド時も続けたほうがいい
            facial.Blink.BlinkPartId = blinkOff ? FacialPartID.None : preset.blinkPartId;

            if (IsntInterpolate)
            {
                // Without interpolation the end state is applied at once, and OnUpdated and the
                // exits leave the weights alone.
                facial.SetState(GetEndState(facial, preset));
            }
            else
            {
                facial.SetState(GetBeganState(facial), GetEndState(facial, preset));
            }
        }

        private FacialState GetBeganState(ActorFacialController facial)
        {
            // 前のアクションで終了した時のステートを適用する
            var prevAction = m_parent.PrevKey(this, false) as ActorFacialAction;
            // The began state falls back in this order: the end state of the preceding
            // ActorFacialAction on the parent track, then the parent FacialTrack's default preset,
            // then an all-None state.
            if (prevAction)
            {
                return prevAction.GetEndState(facial);
            }

            var prevTrack = m_parent as FacialTrack;
            if (prevTrack)
            {
                return facial.Preset[prevTrack.DefaultFaceId].state;
            }

            // アクションが前になにも設定されていない場合は全部None
            return FacialState.Create();
        }

        private FacialState GetEndState(ActorFacialController facial)
        {
            var preset = facial.Preset[facialId];
            return preset == null ? FacialState.Create() : GetEndState(facial, preset);
        }

        private FacialState GetEndState(ActorFacialController facial, ActorFacialPreset.Data data)
        {
            // Example: facialId selects preset P, overridePresetFlag is Mouth with
            // overrideMouthPresetId 3, and overrideFlag is Mouth|Eye. The mouth then comes from
            // preset 3, the eye from overrideState, and every other part from P.
            var state = data.state;

            // 上書き情報を踏まえたステートを作成する
            foreach (FacialPartID flag in System.Enum.GetValues(typeof(FacialPartID)))
            {
                if (flag == FacialPartID.None) { continue; }

                // プリセットの上書き情報がある場合
                if ((overridePresetFlag & flag) != 0)
                {
                    // Parts other than Eye, Eyebrow, Mouth and Pupil have no override preset id
                    // and get -1, which logs a warning and skips the part.
                    var presetId = GetOverridePresetId(flag);
                    if (presetId < 0)
                    {
                        Debug.LogWarningFormat("Part[{0}] presetId error.", flag);
                        continue;
                    }

                    // 上書き情報からプリセットでの部位情報を上書きする。
                    // Tweenではtoに0を指定することでホールト出来るが、キットキャにはそういった仕組みは現状ないのでこうしている
                    var preset = facial.Preset[presetId];
                    if (preset == null)
                    {
                        Debug.LogWarningFormat("Preset[{0}] not found", presetId);
                        continue;
                    }
                    state[flag] = preset.state[flag];
                    // Because of this continue, when both flag sets contain a part, the preset
                    // override wins and overrideState is never read for that part.
                    continue;
                }

                // ステートの上書き情報がある場合
                if ((overrideFlag & flag) != 0)
                {
                    // プリセットよりも優先的にステートで上書きする
                    state[flag] = overrideState[flag];
                    continue;
                }
            }

            return state;
        }

        private int GetOverridePresetId(FacialPartID partId)
        {
            switch (partId)
            {
                case FacialPartID.Eye: return overrideEyePresetId;
                case FacialPartID.Eyebrow: return overrideEyebrowPresetId;
                case FacialPartID.Mouth: return overrideMouthPresetId;
                case FacialPartID.Pupil: return overridePupilPresetId;
                default: return -1;
            }
        }
    }

    /// <summary>
    /// Track that supplies the actor's facial controller to ActorFacialAction and holds the default
    /// face used as the began state when no earlier facial action exists.
    /// </summary>
    public sealed class FacialTrack : ActorTrack
    {
        public int DefaultFaceId { get { return this.defaultFaceId; } }

        [SerializeField, FacialId]
        private int defaultFaceId = 0;
        private ActorFacialController controller = null;

        /// <summary>
        /// ActorCache is filled only by the base call at the end of this method. So the first
        /// initialization after a terminate takes the group branch, which also applies the default
        /// face preset. The ActorCache branch is reached only when an earlier call left controller
        /// null.
        /// </summary>
        protected override void OnInitialize()
        {
            if (controller == null)
            {
                if (ActorCache != null)
                {
                    controller = ActorCache.Facial;
                }
                else
                {
                    var group = parent as ActorGroup;
                    if (group)
                    {
                        var actor = group.GetActor();
                        controller = actor ? actor.Facial : null;

                        if (controller)
                            controller.SetPreset(defaultFaceId, 0f);
                    }
                }
            }

            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get { return controller; }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            controller = null;
        }

        public override object Entity
        {
            get { return controller; }
        }
    }
}

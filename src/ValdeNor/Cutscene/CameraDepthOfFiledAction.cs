/*
 * Drives the depth-of-field post-processing effect of a cutscene camera across one timeline
 * action. Entry writes the kernel size and, when interpolation is off, the fixed start values,
 * then switches the effect on. Each update can replace the focus distance with the distance to a
 * tracked position, and with interpolation on it blends focus distance, aperture and focal length
 * along the curve. Forward exit and termination switch the effect off, while reverse exit restores
 * the enabled state saved at entry.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// Typed action whose entity is a CutsceneCamera; every hook edits the depth-of-field model in
    /// that camera's Profile.
    /// </summary>
    public sealed class CameraDepthOfFiledAction : CynoTra.TimelineAction<CutsceneCamera>
    {
        public DepthOfFieldModel.KernelSize kernelSize = DepthOfFieldModel.KernelSize.Small; //< ボケの大きさ
        public bool interpolate = false; //< 値を補完するか
        public AnimationCurve curve; //< 値の補完カーブ
        public InterpolateData focusDistance; //< 焦点距離
        public bool autoFocus = false; //< オートフォーカス有効
        public PositionInfo autoFocusInfo; //< フォーカスを合わせる対象の座標情報
        public InterpolateData aperture; //< 絞り値(低くするとボケ, 高くすると焦点以外も見える)
        public InterpolateData focusLength; //< レンズ焦点距離(高くするほどズーム＆ボケ)

        /// <summary>
        /// Cached by GetDistance; stays null until the first auto-focus update, and the lookup is
        /// retried on each call while it keeps failing.
        /// </summary>
        private ICutscenePlayer m_player = null;
        /// <summary>
        /// Enabled state captured in OnEnter; only OnReverseExit puts it back.
        /// </summary>
        private bool m_prevEnabled;

        /// <summary>
        /// 焦点の位置までの距離を取得
        /// </summary>
        private float GetDistance(CutsceneCamera cutcam)
        {
            if (m_player == null)
            {
                m_player = CutsceneUtility.GetPlayer(this.timelineData);
                if (m_player == null)
                {
                    // With no player, auto focus holds the start distance instead of tracking a
                    // target.
                    return focusDistance.from;
                }
            }

            Vector3 pos = m_player.GetPosition(autoFocusInfo);
            // Straight-line distance from camera to target: a target at (0,0,10) with the camera
            // at the origin gives 10.
            return (pos - cutcam.transform.position).magnitude;
        }

        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnTerminate(CutsceneCamera cutcam)
        {
            // Skips a missing or destroyed camera through Unity's object-to-bool conversion.
            if (cutcam)
            {
                cutcam.Profile.depthOfField.enabled = false;
            }
        }
        /// <summary>
        /// 再生開始時
        /// </summary>
        protected override void OnEnter(CutsceneCamera cutcam)
        {
            // The settings are read into a local, changed and assigned back below, because the
            // settings value is a struct and edits to the copy alone would not reach the profile.
            var setting = cutcam.Profile.depthOfField.settings;
            setting.useCameraFov = false;

            setting.kernelSize = this.kernelSize;
            if (!this.interpolate)
            {
                setting.focusDistance = this.focusDistance.from;
                setting.aperture = this.aperture.from;
                setting.focalLength = this.focusLength.from;
            }
            cutcam.Profile.depthOfField.settings = setting;

            // Recorded before the effect is forced on, so a reverse exit can restore what was
            // there before this action.
            m_prevEnabled = cutcam.Profile.depthOfField.enabled;
            cutcam.Profile.depthOfField.enabled = true;
        }
        /// <summary>
        /// 逆再生開始時
        /// </summary>
        protected override void OnReverseEnter(CutsceneCamera cutcam)
        {
            cutcam.Profile.depthOfField.enabled = true;
        }
        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnExit(CutsceneCamera cutcam)
        {
            cutcam.Profile.depthOfField.enabled = false;
        }
        /// <summary>
        /// 逆再生終了時
        /// </summary>
        protected override void OnReverseExit(CutsceneCamera cutcam)
        {
            cutcam.Profile.depthOfField.enabled = m_prevEnabled;
        }
        /// <summary>
        /// 再生中
        /// </summary>
        protected override void OnUpdated(CutsceneCamera cutcam)
        {
            var setting = cutcam.Profile.depthOfField.settings;

            if (this.autoFocus)
            {
                setting.focusDistance = GetDistance(cutcam);
            }

            if (this.interpolate)
            {
                // Normalized progress run through the curve: RunningTime 1 of duration 4 evaluates
                // the curve at 0.25, and that result drives every InterpolateData below.
                float time = curve.Evaluate(this.RunningTime / this.duration);
                // Auto focus takes priority, since the focus distance was already set from the
                // target above.
                if (!this.autoFocus)
                {
                    setting.focusDistance = this.focusDistance.Evaluate(time);
                }
                setting.aperture = this.aperture.Evaluate(time);
                setting.focalLength = this.focusLength.Evaluate(time);
            }
            cutcam.Profile.depthOfField.settings = setting;
        }
    }
}

/*
 * Timeline action that animates a Camera's field of view from a start value to an end value over
 * the action's duration. Each update maps progress through the selected easing mode. Entry records
 * the camera's previous field of view. A forward exit snaps to the end value and a reverse exit
 * restores the recorded one. The action also opts in to running when the timeline is skipped.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // カメラ視野角設定アクション
    public sealed class CameraFovAction : CynoTra.TimelineAction<Camera>, IAnimationCurve
    {
        [SerializeField]
        private float m_fov;

        [SerializeField]
        private float m_endFov = default(float);

        /// <summary>
        /// Not serialized; it holds a meaningful value only after OnEnter has run.
        /// </summary>
        private float m_prevFov = default(float);

        [SerializeField]
        private AnimationCurveType m_animationCurve;

        [SerializeField]
        private AnimationCurve m_singleCurve;

        [SerializeField]
        private AnimationCurve m_multiCurveX;

        [SerializeField]
        private AnimationCurve m_multiCurveY;

        [SerializeField]
        private AnimationCurve m_multiCurveZ;

        /// <summary>
        /// These property pairs expose the curve settings through IAnimationCurve.
        /// </summary>
        public AnimationCurveType animationCurve
        {
            get { return m_animationCurve; }
            set { m_animationCurve = value; }
        }
        public AnimationCurve singleCurve
        {
            get { return m_singleCurve; }
            set { m_singleCurve = value; }
        }
        public AnimationCurve multiCurveX
        {
            get { return m_multiCurveX; }
            set { m_multiCurveX = value; }
        }
        public AnimationCurve multiCurveY
        {
            get { return m_multiCurveY; }
            set { m_multiCurveY = value; }
        }
        public AnimationCurve multiCurveZ
        {
            get { return m_multiCurveZ; }
            set { m_multiCurveZ = value; }
        }

        protected override void OnEnter(Camera cam)
        {
            m_prevFov = cam.fieldOfView;
        }

        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnExit(Camera cam)
        {
            cam.fieldOfView = m_endFov;
        }

        /// <summary>
        /// 逆再生終了時
        /// </summary>
        protected override void OnReverseExit(Camera cam)
        {
            cam.fieldOfView = m_prevFov;
        }
        /// <summary>
        /// 再生中
        /// </summary>
        protected override void OnUpdated(Camera cam)
        {
            // Linear progress: RunningTime 1.5 of duration 3 gives t = 0.5, so with None a start
            // of 60 and an end of 40 yield 50.
            float t = this.RunningTime / this.duration;
            switch (m_animationCurve)
            {
                case AnimationCurveType.None:
                    cam.fieldOfView = Mathf.Lerp(m_fov, m_endFov, t);
                    break;
                case AnimationCurveType.Single:
                    // Single eases t through the curve before blending; Mathf.Lerp clamps its
                    // third argument to 0..1, so curve overshoot is cut off.
                    cam.fieldOfView = Mathf.Lerp(m_fov, m_endFov, m_singleCurve.Evaluate(t));
                    break;
                case AnimationCurveType.Multi:
                    cam.fieldOfView = Mathf.Lerp(m_fov, m_endFov, m_singleCurve.Evaluate(t));
                    break;
            }
        }

        /// <summary>
        /// スキップ時にも実行する
        /// </summary>
        protected override bool IsExecuteEventOnSkipped()
        {
            return true;
        }
    }
}

/*
 * Timeline action that fades the field's color scale rate linearly from "from" to "to" over its
 * duration. Entry records the current rate, so a reverse exit, or termination while playing,
 * restores it. A forward exit writes the end value.
 */
using UnityEngine;
using ValdeNor.Field;

namespace ValdeNor.Cutscene
{
    // フィールドのフェードに使うアクション
    public sealed class FieldFadeAction : CynoTra.TimelineAction<FieldController>
    {
        [Range(0.0f, 1.0f)]
        public float from;

        [Range(0.0f, 1.0f)]
        public float to = 0.0f;

        private float m_prev = 0.0f;

        protected override void OnTerminate(FieldController field)
        {
            if (field && this.IsPlaying)
            {
                field.ColorScaleRate = m_prev;
            }
        }
        protected override void OnEnter(FieldController field)
        {
            m_prev = field.ColorScaleRate;
        }
        protected override void OnReverseExit(FieldController field)
        {
            field.ColorScaleRate = m_prev;
        }
        protected override void OnExit(FieldController field)
        {
            field.ColorScaleRate = to;
        }
        protected override void OnUpdated(FieldController field)
        {
            // Progress comes from the base field m_duration: RunningTime 1 of 4 with from 0 and to
            // 1 gives 0.25.
            field.ColorScaleRate = Mathf.Lerp(from, to, (RunningTime / m_duration));
        }
        protected override bool IsExecuteEventOnSkipped()
        {
            return true;
        }
    }
}

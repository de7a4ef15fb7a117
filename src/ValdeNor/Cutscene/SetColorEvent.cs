/*
 * Timeline event that, when triggered, saves an IColorEntity's current color and replaces it with
 * a serialized one. Reversing writes the saved color back, so a reverse before any trigger applies
 * the default fully transparent black.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // 色設定イベント
    public sealed class SetColorEvent : CynoTra.TimelineEvent<IColorEntity>
    {
        [SerializeField]
        private Color m_color;

        private Color m_prev = default(Color);

        protected override void Trigger(IColorEntity entity)
        {
            m_prev = entity.color;
            entity.color = m_color;
        }

        protected override void Reverse(IColorEntity entity)
        {
            entity.color = m_prev;
        }
    }
}

/*
 * Instant event that sets an entity's position to a fixed value. It remembers the previous
 * position at trigger, so reversing puts it back.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public sealed class SetPositionEvent
        : CynoTra.TimelineEvent<ITransformEntity>
    {
        [SerializeField]
        Vector3 m_position;

        Vector3 m_prevPosition;

        protected override void Trigger(ITransformEntity trans)
        {
            m_prevPosition = trans.position;

            trans.position = m_position;
        }

        protected override void Reverse(ITransformEntity trans)
        {
            trans.position = m_prevPosition;
        }
    }
}

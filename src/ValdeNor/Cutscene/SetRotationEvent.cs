/*
 * Instant event that sets an entity's rotation from Euler angles. When reversed, it restores the
 * rotation read at trigger.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public sealed class SetRotationEvent
        : CynoTra.TimelineEvent<ITransformEntity>
    {
        [SerializeField]
        Vector3 m_rotation;

        Vector3 m_prevRotation;

        protected override void Trigger(ITransformEntity trans)
        {
            m_prevRotation = trans.rotation;

            trans.rotation = m_rotation;
        }

        protected override void Reverse(ITransformEntity trans)
        {
            trans.rotation = m_prevRotation;
        }
    }
}

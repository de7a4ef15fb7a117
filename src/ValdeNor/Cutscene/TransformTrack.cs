/*
 * Resolves the transform that this track's actions drive from the entity of its parent
 * TimelineGroup, via TransformActorAdapter.From. The lookup repeats on each initialize until a
 * live transform is held, and terminate drops it.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public sealed class TransformTrack : CynoTra.TimelineTrack
    {
        ITransformEntity m_trans;

        protected override void OnInitialize()
        {
            if (!IsInitialized)
            {
                var parentGroup = parent as CynoTra.TimelineGroup;
                // Only a parent TimelineGroup that converts to true and has an entity is used;
                // otherwise m_trans keeps its current value.
                if (parentGroup && parentGroup.Entity != null)
                {
                    m_trans = TransformActorAdapter.From(parentGroup.Entity);
                }
            }

            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get
            {
                // The Transform's bool conversion is false once the Unity object is destroyed. A
                // destroyed target therefore makes the track uninitialized, and the next
                // initialize looks it up again.
                return m_trans != null && (bool)m_trans.transform;
            }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            m_trans = null;
        }

        /// <summary>
        /// The adapter the ITransformEntity actions move; null after terminate.
        /// </summary>
        public override object Entity
        {
            get
            {
                return m_trans;
            }
        }
    }
}

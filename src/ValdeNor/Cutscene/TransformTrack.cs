using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// A track whose entity is the Transform of the parent group's entity.
    /// </summary>
    public sealed class TransformTrack : CynoTra.TimelineTrack
    {
        ITransformEntity m_trans;

        /// <summary>
        /// The adapter is only resolved when not yet valid, so a destroyed transform gets
        /// re-resolved.
        /// </summary>
        protected override void OnInitialize()
        {
            if (!IsInitialized)
            {
                var parentGroup = parent as CynoTra.TimelineGroup;
                if (parentGroup && parentGroup.Entity != null)
                {
                    m_trans = TransformActorAdapter.From(parentGroup.Entity);
                }
            }

            base.OnInitialize();
        }

        /// <summary>
        /// The bool cast treats a destroyed transform as not initialized.
        /// </summary>
        public override bool IsInitialized
        {
            get
            {
                return m_trans != null && (bool)m_trans.transform;
            }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            m_trans = null;
        }

        /// <summary>
        /// Reading this after terminate throws, because m_trans has been cleared.
        /// </summary>
        public override UnityEngine.Object Entity
        {
            get
            {
                return m_trans.transform;
            }
        }
    }
}

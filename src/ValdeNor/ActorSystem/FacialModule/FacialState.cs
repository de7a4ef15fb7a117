/*
 * Serializable snapshots of facial weights: one part's named target weights, and a whole face made
 * of eyebrow, eye, mouth and pupil parts.
 */
using System;
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
    [Serializable]
    public struct FacialPartState
    {
        public FacialPartID partId;
        public FacialTargetState[] targets;

        public FacialTargetState this[string targetName]
        {
            get
            {
                // A null array or a missing name yields weight 0 under the requested name, so
                // callers never deal with an absent target.
                int idx = targets == null ? -1 : Array.FindIndex( targets, i => i.name == targetName );
                if ( idx >= 0 )
                {
                    return targets[idx];
                }
                return new FacialTargetState { name = targetName, weight = 0f };
            }
        }
    }

    [Serializable]
    public struct FacialState
    {
        public FacialPartState eyebrow;
        public FacialPartState eye;
        public FacialPartState mouth;
        public FacialPartState pupil;

        public static FacialState Create()
        {
            FacialState s = default( FacialState );
            // Each part's partId is set to match its slot, which the indexer setter checks.
            s.eyebrow.partId = FacialPartID.Eyebrow;
            s.eye.partId = FacialPartID.Eye;
            s.mouth.partId = FacialPartID.Mouth;
            s.pupil.partId = FacialPartID.Pupil;
            return s;
        }

        public FacialPartState this[FacialPartID partId]
        {
            get
            {
                // The state is a struct, so the result is a copy whose targets array is still
                // shared; any value other than the four part ids logs a warning and returns an
                // empty state.
                switch ( partId )
                {
                    case FacialPartID.Eyebrow: return eyebrow;
                    case FacialPartID.Eye: return eye;
                    case FacialPartID.Mouth: return mouth;
                    case FacialPartID.Pupil: return pupil;
                    default: Debug.LogWarningFormat( "Unknown PartId : {0}", partId ); return default( FacialPartState );
                }
            }
            set
            {
                // A value whose partId differs from the slot is rejected with a warning and not
                // stored, so a part cannot land in the wrong slot.
                if ( value.partId != partId )
                {
                    Debug.LogWarningFormat( "PartState[{0}] set {1}.", partId, value.partId );
                    return;
                }

                switch ( partId )
                {
                    case FacialPartID.Eyebrow: eyebrow = value; break;
                    case FacialPartID.Eye: eye = value; break;
                    case FacialPartID.Mouth: mouth = value; break;
                    case FacialPartID.Pupil: pupil = value; break;
                }
            }
        }
    }
}

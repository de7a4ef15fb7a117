/*
 * Holds the blend targets of one facial part and moves their weights in two ways. SetWeight,
 * SetState(state) and ClearWeight apply weights at once and mark the part not interpolated. SetTo,
 * SetFromTo and SetState(from, to) only stage from and to on each target and mark it interpolated;
 * after that, UpdateWeight blends them. UpdateWeight is driven either by a caller such as the
 * blink controller or by Play, which runs yInterp as a coroutine on owner. Every setter stops that
 * coroutine first so it cannot overwrite the new weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace ValdeNor.ActorSystem.FacialModule
{
    public class FacialPart
    {
        FacialPartID partId;
        FacialTarget[] targets;

        MonoBehaviour owner;
        bool interpolated;
        float rate;
        /// <summary>
        /// Kept so StopInterp can stop the coroutine that Play started on owner.
        /// </summary>
        System.Collections.IEnumerator interp;

        public FacialPart( MonoBehaviour owner, FacialPartID partId, FacialTarget[] targets )
        {
            this.partId = partId;
            this.targets = targets;
            this.owner = owner;
        }

        public FacialPartID PartId { get { return partId; } }
        /// <summary>
        /// Any matches every part; otherwise the ids are tested as bit flags, so a combined id
        /// matches each of its parts.
        /// </summary>
        public bool Is( FacialPartID partId ) { return ( partId == FacialPartID.Any ) ? true : ( ( this.partId & partId ) != 0 ); }

        public bool Contains( string targetName )
        {
            return Array.FindIndex( targets, ( FacialTarget i ) => i.name == targetName ) >= 0;
        }

        public int IndexOf( string targetName )
        {
            return Array.FindIndex( targets, ( FacialTarget i ) => i.name == targetName );
        }

        public FacialTarget this[int index] { get { return targets[index]; } }

        public FacialTarget this[string targetname]
        {
            get
            {
                return Array.Find( targets, ( FacialTarget i ) => i.name == targetname );
            }
        }

        public int Length { get { return targets.Length; } }

        public FacialPartState GetState()
        {
            return new FacialPartState
            {
                partId = partId,
                targets = targets
                            .Where( i => !Mathf.Approximately( i.Weight, 0f ) )
                            .Select( i => i.GetState() )
                            .ToArray(),
            };
        }

        public void SetState( FacialPartState state )
        {
            StopInterp();
            interpolated = false;
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];
                // Each target is looked up by name in the state, so a target the state does not
                // list is set to 0.
                target.Weight = target.from = target.to = state[target.name].weight;
            }
        }

        public void ClearWeight()
        {
            StopInterp();
            interpolated = false;
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];
                target.Weight = target.from = target.to = 0f;
            }
        }

        public void SetWeight( FacialTargetState weightInfo )
        {
            StopInterp();
            interpolated = false;
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];
                // Only the named target keeps a weight; every other target of the part drops to 0.
                target.Weight = target.from = target.to = ( target.name == weightInfo.name ) ? weightInfo.weight : 0f;
            }
        }

        public void SetWeight( FacialTargetState[] weightInfo )
        {
            StopInterp();
            interpolated = false;
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];

                int idx = Array.FindIndex( weightInfo, iWeight => iWeight.name == target.name );
                // Targets not listed in weightInfo are set to 0, not left as they were.
                target.Weight = target.from = target.to = ( idx >= 0 ) ? weightInfo[idx].weight : 0f;
            }
        }

        public void SetWeight( FacialInterpInfo[] lerps, float t )
        {
            StopInterp();
            interpolated = false;
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];

                int idx = Array.FindIndex( lerps, lerp => lerp.name == target.name );
                target.Weight = target.from = target.to = ( idx >= 0 ) ? lerps[idx].Evaluate( t ) : 0f;
            }
        }

        public void SetTo( FacialTargetState[] to )
        {
            StopInterp();
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];
                // From is the live weight, so the blend starts from the pose now showing, even in
                // the middle of another blend.
                target.from = target.Weight;

                int idx = Array.FindIndex( to, iTo => iTo.name == target.name );
                target.to = ( idx >= 0 ) ? to[idx].weight : 0f;
            }
            // Nothing moves until UpdateWeight or Play is called.
            interpolated = true;
        }

        public int GetMaxWeightIndex()
        {
            int result = -1;
            float value = 0f;
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];
                // Compares staged to values, not live weights. Only a target above 0 counts, a tie
                // keeps the lower index, and -1 means every to is 0 or less.
                if ( value < target.to )
                {
                    value = target.to;
                    result = i;
                }
            }
            return result;
        }

        public void SetState( FacialPartState from, FacialPartState to )
        {
            StopInterp();
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];
                target.from = from[target.name].weight;
                target.to = to[target.name].weight;
            }
            interpolated = true;
        }

        public void SetFromTo( FacialTargetState[] from, FacialTargetState[] to )
        {
            StopInterp();
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];

                int idx = Array.FindIndex( from, iForm => iForm.name == target.name );
                target.from = ( idx >= 0 ) ? from[idx].weight : 0f;

                idx = Array.FindIndex( to, iTo => iTo.name == target.name );
                target.to = ( idx >= 0 ) ? to[idx].weight : 0f;
            }
            interpolated = true;
        }

        public void UpdateWeight( float t )
        {
            // Weights set directly are never overwritten by an old staged blend.
            if ( !interpolated ) return;

            // Clamped so frame timing that overshoots stays at the end pose: t 1.2 blends as 1.
            rate = Mathf.Clamp01( t );
            for ( int i = 0; i < targets.Length; ++i )
            {
                var target = targets[i];
                target.SetRate( rate );
            }
        }

        public bool IsInterpolated { get { return interpolated; } }
        public float Rate { get { return rate; } }

        void StopInterp()
        {
            if ( interp != null )
            {
                owner.StopCoroutine( interp );
                interp = null;
            }
        }

        public void Play( float time )
        {
            // Needs a blend staged first, or every UpdateWeight returns early. A time of 0 skips
            // the loop, so no weight changes.
            StopInterp();
            interp = yInterp( time );
            owner.StartCoroutine( interp );
        }

        System.Collections.IEnumerator yInterp( float timeMax )
        {
            float time = 0f;
            while ( time < timeMax )
            {
                time += Time.deltaTime;
                UpdateWeight( time / timeMax );
                yield return null;
            }
            interp = null;
        }
    }
}

/*
 * Pairs a blend target's start and end weights so the blend can be evaluated at any point.
 */
using System;
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
    public struct FacialInterpInfo
    {
        public string name;
        public float from;
        public float to;

        public float Evaluate( float t ) { return Mathf.Lerp( from, to, t ); }

        public static FacialInterpInfo[] CreateFromTo( FacialTargetState[] from, FacialTargetState[] to )
        {
            // Order and length follow from. A name missing from to ends at 0, and names found only
            // in to are dropped. From a=40 to a=100 evaluates to 70 at t 0.5.
            FacialInterpInfo[] lerps = new FacialInterpInfo[from.Length];

            for ( int i = 0; i < from.Length; ++i )
            {
                lerps[i].name = from[i].name;
                lerps[i].from = from[i].weight;

                int idx = Array.FindIndex( to, _i => _i.name == from[i].name );
                lerps[i].to = ( idx >= 0 ) ? to[idx].weight : 0f;
            }

            return lerps;
        }
    }
}

/*
 * Declares an empty PropertyAttribute with no fields or arguments, so it only marks a serialized
 * field.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
    public sealed class FacialIdAttribute : PropertyAttribute
    {
        public FacialIdAttribute()
        {
        }
    }
}

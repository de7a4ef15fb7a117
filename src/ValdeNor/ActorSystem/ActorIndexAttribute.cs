/*
 * Declares an empty PropertyAttribute with no fields or arguments, so it only marks a serialized
 * field.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem
{
    public sealed class ActorIndexAttribute : PropertyAttribute
    {
        public ActorIndexAttribute()
        {
        }
    }
}

/*
 * Per-actor facial asset: blend shape parts, plus the eye base and shade textures swapped in
 * during a pupil effect.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
    public class ActorFacialContext : ScriptableObject
    {
        public ActorFacialBlendShapeContext[] blendshapeParts;

        public Texture2D eyeEffectBaseCol;
        public Texture2D eyeEffectBaseSha;
    }
}

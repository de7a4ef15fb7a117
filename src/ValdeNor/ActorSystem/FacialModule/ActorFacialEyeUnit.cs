/*
 * Switches one eye material between its normal look and a pupil effect. Init records the
 * material's own base and shade textures and picks effect variants from the context, so it must
 * run before any other call. SetPupilTexture swaps in the effect textures, sets the pupil scale
 * and turns on the shader keyword. ClearPupilTexture puts the recorded textures back. UpdatePupil
 * and UpdateEyeLight add random jitter to the scale on each call.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
    internal class ActorFacialEyeUnit
    {
        private readonly int kEyeBaseTextureId = Shader.PropertyToID( "_BaseMap" );
        private readonly int kEyeShadeTextureId = Shader.PropertyToID( "_1st_ShadeMap" );
        private readonly int kPupilTextureId = Shader.PropertyToID( "_PupilEffectMap" );
        private readonly int kPupilScaleId = Shader.PropertyToID( "_PupilEffectScale" );
        private readonly int kEyelightParamId = Shader.PropertyToID( "_PupilParam" );
        private const string kPupilShaderKeyword = "_PUPIL_EFFECT";

        //=================================================================================

        private Material material;

        //=================================================================================

        private Texture baseTexture;
        private Texture shadeTexture;
        private Texture baseTextureEffected;
        private Texture shadeTextureEffected;

        //=================================================================================

        public ActorFacialEyeUnit()
        {

        }

        public void Init( Material material, ActorFacialContext context )
        {
            this.material = material;
            baseTexture = material.GetTexture( kEyeBaseTextureId );
            shadeTexture = material.GetTexture( kEyeShadeTextureId );
            // When the context has no effect texture, the material's own is used, so turning on
            // the effect leaves that map unchanged.
            baseTextureEffected = context.eyeEffectBaseCol ?? baseTexture;
            shadeTextureEffected = context.eyeEffectBaseSha ?? shadeTexture;
        }

        public Material Material { get { return material; } }

        //=================================================================================

        public void ClearPupilTexture()
        {
            material.SetTexture( kPupilTextureId, null );
            material.SetTexture( kEyeBaseTextureId, baseTexture );
            material.SetTexture( kEyeShadeTextureId, shadeTexture );
            material.DisableKeyword( kPupilShaderKeyword );
        }

        public void SetPupilTexture( Texture texture, ActorEyeLightParam eyeLightParam )
        {
            material.SetTexture( kPupilTextureId, texture );
            material.SetTexture( kEyeBaseTextureId, baseTextureEffected );
            material.SetTexture( kEyeShadeTextureId, shadeTextureEffected );
            // The shader is given the reciprocal of the scale: pupilScale 0.8 is written as 1.25.
            material.SetFloat( kPupilScaleId, 1f / eyeLightParam.pupilScale );
            material.EnableKeyword( kPupilShaderKeyword );
        }

        public void UpdatePupil( ActorEyeLightParam param )
        {
            // Random.value minus 0.5 lies between -0.5 and 0.5, so pupilScale 1 with shake 0.4
            // gives 0.8 to 1.2, written as 1.25 down to about 0.83.
            float scale = ( param.pupilScale + ( param.pupilShakeAmp * ( Random.value - 0.5f ) ) );
            // A scale near zero is skipped to avoid dividing by it; the material keeps its
            // previous value.
            if ( !Mathf.Approximately( scale, 0f ) )
            {
                material.SetFloat( kPupilScaleId, 1f / scale );
            }
        }

        public void UpdateEyeLight( ActorEyeLightParam param )
        {
            float scale = ( param.scale + ( param.shakeAmp * ( Random.value - 0.5f ) ) );
            if ( !Mathf.Approximately( scale, 0f ) )
            {
                scale = 1f / scale;
                // Packs the highlight position into x and y, and the inverted scale, repeated,
                // into z and w.
                material.SetVector( kEyelightParamId, new Vector4( param.pos.x, param.pos.y, scale, scale ) );
            }
        }
    }
}

/*
 * Per-character tuning for eye texture movement: the bounds that eye directions are clamped to,
 * the multipliers that turn a direction into a texture offset, and the texture names to offset.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.HeadLookModule
{
    public class ActorHeadLookControllerParam : ScriptableObject
    {
        /// <summary>
        /// ActorHeadLookController appends a three-digit character id to this path.
        /// </summary>
        public const string kResourcesPath = "Actor/Settings/ActorHeadLookControllerParam";

        [Range(0.0f, 1.0f)]
        public float weight = 0.0f;

        [System.Serializable]
        public struct EyeTexture
        {
            public string textureName;
            public float offsetScale;
        }

        public EyeTexture[] eyeTextures;
        public float multiplierX = 0.05f;
        /// <summary>
        /// The Right and Left values bound the horizontal component, and Top and Bottom bound the
        /// vertical one.
        /// </summary>
        public float rangeRight = -0.04f;
        public float rangeLeft = 0.04f;
        public float multiplierY = 0.05f;
        public float rangeTop = -0.02f;
        public float rangeBottom = 0.02f;
        public Vector3 targetOffset = Vector3.zero;
    }
}

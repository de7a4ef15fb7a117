/*
 * Serialized layout that names the bones, bend segments, unaffected joints and eye segments
 * ActorHeadLookController uses to build its head look and eye tracking.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.HeadLookModule
{
    public class ActorHeadLookControllerContext : ScriptableObject
    {
        /// <summary>
        /// Same path ActorHeadLookController builds for loading the context.
        /// </summary>
        public const string kResourcesPath = "Actor/Settings/ActorHeadLookControllerContext";
        public string rootBoneName;
        
        /// <summary>
        /// Each entry becomes one bending segment; entries whose first or last bone is missing are
        /// skipped at setup.
        /// </summary>
        public Segment[] segments;
        /// <summary>
        /// Joints the head look should affect only partly, each with an effect weight passed to the
        /// controller.
        /// </summary>
        public NoAffect[] noAffects;


        [System.Serializable]
        public struct EyeTexture
        {
            public string textureName;
            public float offsetScale;
        }

        [System.Serializable]
        public struct Segment
        {
            public string name;
            public bool eyeOnly;
            public string firstBoneName;
            public string lastBoneName;
            public float thresholdAngleDifference;
            public float bendingMultiplier;
            public float maxAngleDifference;
            public float maxBendingAngle;
            public float responsiveness;
        }

        [System.Serializable]
        public struct NoAffect
        {
            public string boneName;
            public float effect;
        }

        [Space]
        public EyeSegment[] eyeSegments = new EyeSegment[2];

        [System.Serializable]
        public struct EyeSegment
        {
            public string name;
            public string baseBoneName;
            public string jointBoneName;
            public string materialName;
            /// <summary>
            /// Direction in the joint's local space that counts as the eye's forward; the
            /// controller rotates it by the joint to get the gaze.
            /// </summary>
            public Vector3 forward;
        }
    }
}

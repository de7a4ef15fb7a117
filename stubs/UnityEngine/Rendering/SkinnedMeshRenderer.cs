// Stand-in for UnityEngine.SkinnedMeshRenderer (the Unity engine is not available here): the mesh,
// bones and blend shape weights kept as values.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only holds these values: unlike Unity, no skinning or drawing happens.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();
        private Transform[] m_Bones = new Transform[0];

        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); } }
        public Bounds localBounds { get; set; }
        public SkinQuality quality { get; set; } = SkinQuality.Auto;
        public bool skinnedMotionVectors { get; set; } = true;
        public bool updateWhenOffscreen { get; set; }

        public float GetBlendShapeWeight(int index) { float w; return blendShapeWeights.TryGetValue(index, out w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }
}

// Stand-in for the Post Processing Stack v1's BloomModel (the package is not available here): the bloom settings kept as values.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class BloomModel : PostProcessingModel
    {
        [Serializable]
        public struct BloomSettings
        {
            public float intensity;
            public float threshold;
            public float softKnee;
            public float radius;
        }

        [Serializable]
        public struct Settings
        {
            public BloomSettings bloom;
        }

        [SerializeField]
        private Settings m_Settings;

        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }
}

// Stand-in for the Post Processing Stack v1's GrainModel (the package is not available here): the grain settings kept as values.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class GrainModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public bool colored;
            public float intensity;
            public float size;
            public float luminanceContribution;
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

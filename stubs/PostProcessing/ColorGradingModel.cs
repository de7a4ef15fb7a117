// Stand-in for the Post Processing Stack v1's ColorGradingModel (the package is not available here): the basic grading settings kept as values.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        [Serializable]
        public struct BasicSettings
        {
            public float postExposure;
            public float temperature;
            public float tint;
            public float hueShift;
            public float saturation;
            public float contrast;
        }

        [Serializable]
        public struct Settings
        {
            public BasicSettings basic;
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

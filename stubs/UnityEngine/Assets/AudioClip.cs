// Stand-in for UnityEngine.AudioClip (the Unity engine is not available here): a length, no
// samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>A clip made here lasts one second.</summary>
        private const float DefaultLength = 1f;

        private AudioClip() { }

        public float length { get { return DefaultLength; } }
    }
}

// Stand-in for UnityEngine.AnimationClip (the Unity engine is not available here): a length, no
// curves.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        /// <summary>A clip made here lasts one second.</summary>
        private const float DefaultLength = 1f;

        public AnimationClip() { }

        public float length { get { return DefaultLength; } }
        public float frameRate { get; set; } = 60f;
    }
}

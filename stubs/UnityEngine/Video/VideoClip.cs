// Stand-in for UnityEngine.Video.VideoClip (the Unity engine is not available here): a length, no
// frames.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        private const double DefaultLength = 1.0;

        private VideoClip() { }

        /// <summary>The clip's duration in seconds: one second for a clip made here.</summary>
        public double length { get { return DefaultLength; } }
        public double frameRate { get { return 30.0; } }
        public ulong frameCount { get { return (ulong)(length * frameRate); } }
    }
}

// Stand-in for UnityEngine.Video.VideoSource (the Unity engine is not available here).
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }
}

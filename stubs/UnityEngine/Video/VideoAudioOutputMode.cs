// Stand-in for UnityEngine.Video.VideoAudioOutputMode (the Unity engine is not available here).
namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3
    }
}

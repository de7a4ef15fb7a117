// Stand-in for UnityEngine.WrapMode (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>How an AnimationCurve (or animation) behaves outside its keys' time range.</summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }
}

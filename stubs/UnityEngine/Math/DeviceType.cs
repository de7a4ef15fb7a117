// Stand-in for UnityEngine.DeviceType (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>The kind of device the game runs on.</summary>
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3,
    }
}

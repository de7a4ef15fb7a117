// Stand-in for UnityEngine.SleepTimeout (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>Special values for Screen.sleepTimeout.</summary>
    public sealed class SleepTimeout
    {
        /// <summary>The screen never dims.</summary>
        public const int NeverSleep = -1;

        /// <summary>The device's own setting applies.</summary>
        public const int SystemSetting = -2;
    }
}

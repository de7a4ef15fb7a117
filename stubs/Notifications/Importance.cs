// Stand-in for Unity Mobile Notifications' Importance (the Android notifications package is not available here).
namespace Unity.Notifications.Android
{
    /// <summary>How strongly a channel's notifications interrupt the user.</summary>
    public enum Importance
    {
        None = 0,
        Low = 2,
        Default = 3,
        High = 4,
    }
}

// Stand-in for Unity Mobile Notifications' AndroidNotificationChannel (the Android notifications package is not available here).
namespace Unity.Notifications.Android
{
    /// <summary>A channel that notifications are sent on, registered by its Id.</summary>
    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
        public bool CanShowBadge { get; set; }
    }
}

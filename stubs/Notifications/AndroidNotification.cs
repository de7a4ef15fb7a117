// Stand-in for Unity Mobile Notifications' AndroidNotification (the Android notifications package is not available here).
using System;

namespace Unity.Notifications.Android
{
    /// <summary>The content and time of one notification.</summary>
    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }
        public DateTime FireTime { get; set; }
        public int Number { get; set; }
    }
}

// Stand-in for Unity Mobile Notifications' AndroidNotificationCenter (the Android notifications package is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Notifications.Android
{
    /// <summary>
    /// Keeps the registered channels and the scheduled notifications in memory, where a test can
    /// read them, instead of handing them to the device.
    /// </summary>
    public static class AndroidNotificationCenter
    {
        /// <summary>One notification handed to the center, with its id and channel.</summary>
        public class ScheduledNotification
        {
            public int Id { get; internal set; }
            public string ChannelId { get; internal set; }
            public AndroidNotification Notification { get; internal set; }
        }

        private static readonly Dictionary<string, AndroidNotificationChannel> channels = new Dictionary<string, AndroidNotificationChannel>();
        private static readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
        private static int lastId;

        /// <summary>The registered channels.</summary>
        public static IReadOnlyList<AndroidNotificationChannel> Channels
        {
            get { lock (channels) { return channels.Values.ToList(); } }
        }

        /// <summary>The notifications scheduled and not cancelled, in the order they were sent.</summary>
        public static IReadOnlyList<ScheduledNotification> ScheduledNotifications
        {
            get { lock (scheduled) { return scheduled.ToList(); } }
        }

        /// <summary>Registers a channel; a channel with the same Id is replaced.</summary>
        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            if (string.IsNullOrEmpty(channel.Id))
            {
                throw new ArgumentException("Cannot register a channel without an Id.");
            }
            lock (channels) { channels[channel.Id] = channel; }
        }

        /// <summary>Schedules a notification on a registered channel and returns its id.</summary>
        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            lock (channels)
            {
                if (channelId == null || !channels.ContainsKey(channelId))
                {
                    throw new InvalidOperationException("Channel '" + channelId + "' is not registered.");
                }
            }
            lock (scheduled)
            {
                var id = ++lastId;
                scheduled.Add(new ScheduledNotification { Id = id, ChannelId = channelId, Notification = notification });
                return id;
            }
        }

        /// <summary>Cancels every scheduled or shown notification of the app.</summary>
        public static void CancelAllNotifications()
        {
            lock (scheduled) { scheduled.Clear(); }
        }

        /// <summary>Forgets the channels and notifications (for tests).</summary>
        public static void Reset()
        {
            lock (channels) { channels.Clear(); }
            lock (scheduled) { scheduled.Clear(); lastId = 0; }
        }
    }
}

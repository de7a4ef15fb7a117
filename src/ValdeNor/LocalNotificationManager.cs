/*
 * Schedules Android local notifications while the app is out of focus and clears them when it
 * comes back. Pending notifications sit in a dictionary keyed by channel, so each channel holds at
 * most one entry and registering again replaces it. On losing focus, if the saved config allows
 * push notifications, the stamina entry is recomputed and all entries are sent in order of fire
 * time with rising badge numbers, skipping any whose time has passed. Awake registers an Android
 * channel for every Channel value, and sending depends on it because it uses the enum name as the
 * channel id.
 */
using Game.Require;
using VELBEVEX;
using ValdeNor.LocalizeText;
using ValdeNor.SaveData;
using ValdeNor.User;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Notifications.Android;
using UnityEngine;

namespace ValdeNor
{
    /// <summary>
    /// 	アプリのローカル通知を管理する
    /// </summary>
    public class LocalNotificationManager : DontDestroy<LocalNotificationManager>
    {
        /// <summary>
        /// Entries are not removed here; ones whose fire time has passed are skipped when sending.
        /// </summary>
        private Dictionary< Channel, Notification > notifications = new Dictionary<Channel, Notification>();


        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                // Regaining focus cancels every notification from the app, so the next loss of
                // focus schedules them again from the dictionary.
                AndroidNotificationCenter.CancelAllNotifications();
            }
            else
            {
                SendNotifications();
            }
        }

        /// <summary>
        /// ローカル通知を更新 日時が古い順でバッジを付けていく
        /// </summary>
        private void SendNotifications()
        {
            var data = JsonSaveData<ConfigSaveData>.Load();
            // With push notifications turned off, nothing is scheduled and the stamina entry is
            // not refreshed either.
            if (!data.IsPushNotification)
            {
                return;
            }

            // Recomputed on every send, so the stamina fire time reflects the recovery seconds
            // left at the moment focus is lost.
            RegisterStaminaRecoveryNotification();

            // 通知の予定日時が早い順で通知
            var notificationList = notifications.OrderBy(x => x.Value.FireTime);
            var badgeNumber = 1;
            foreach ( var val in notificationList) {
                // The badge advances only for notifications actually sent; with three entries
                // where the earliest is past due, that one returns -1 and the other two get badges
                // 1 and 2.
                if (SendNotification(val.Key, val.Value, badgeNumber) >= 0)
                {
                    badgeNumber++;
                }
            }
        }

        private int SendNotification(Channel channel, Notification data, int badgeNumber)
        {
            // A fire time at or before now is not sent, and -1 tells the caller not to advance the
            // badge.
            if (data.FireTime <= DateTime.Now)
            {
                return -1;
            }

            var notification = new AndroidNotification
            {
                SmallIcon = "icon_0", // 設定したアイコン名
                LargeIcon = "icon_1",
                Title = data.Title,
                Text = data.Text,
                FireTime = data.FireTime,
                Number = badgeNumber
            };

            // The enum name matches the channel id that Awake registered.
            return AndroidNotificationCenter.SendNotification(notification, channel.ToString());
        }

        private void RegisterStaminaRecoveryNotification()
        {
            if (UserMaster.UserData == null)
            {
                return;
            }

            // Zero or less means nothing to recover, so no entry is made; 90 gives a fire time 1
            // minute 30 seconds from now.
            int recoverySecond = (int)UserMaster.UserData.RecoverySecond;
            if (recoverySecond > 0)
            {
                string title = LocalizeTextManager.GetText(TextType.LocalNotification.StaminaTitle);
                string text = LocalizeTextManager.GetText(TextType.LocalNotification.StaminaText);
                DateTime fireTime = DateTime.Now.Add(new TimeSpan(0, 0, recoverySecond));
                RegisterNotification(title, text, fireTime, Channel.Stamina);
            }
        }

        /// <summary>
        /// ファッション発掘依頼で呼び出し
        /// </summary>
        /// <param name="sec">ファッション発掘依頼の残り秒数</param>
        public void RegisterErrandCompletedNotification(int sec)
        {
            // Zero or negative seconds leave any earlier errand entry in place.
            if (sec > 0)
            {
                string title = LocalizeTextManager.GetText(TextType.LocalNotification.ErrandTitle);
                string text = LocalizeTextManager.GetText(TextType.LocalNotification.ErrandText);
                DateTime fireTime = DateTime.Now.Add(new TimeSpan(0, 0, sec));
                RegisterNotification(title, text, fireTime, Channel.Errand);
            }
        }

        private void RegisterNotification(string title, string text, DateTime fireTime, Channel channel)
        {
            // Indexer assignment overwrites the previous entry for this channel.
            notifications[channel] = new Notification(title, text, fireTime);
        }

        protected override void Awake()
        {
            base.Awake();

            // チャンネル登録
            foreach( Channel value in Enum.GetValues(typeof(Channel)))
            {
                var id = value.ToString();
                var name = GetChannelName(value);
                var notificationChannel = new AndroidNotificationChannel
                {
                    Id = id,
                    Name = name,
                    Description = name,
                    Importance = Unity.Notifications.Android.Importance.High,
                    CanShowBadge = true,
                };
                AndroidNotificationCenter.RegisterNotificationChannel( notificationChannel );
            }
        }

        private string GetChannelName(Channel channel)
        {
            switch (channel)
            {
                case Channel.Stamina:
                    return LocalizeTextManager.GetText(TextType.LocalNotification.Stamina);
                case Channel.Errand:
                    return LocalizeTextManager.GetText(TextType.LocalNotification.Errand);
            }
            // Awake loops over every Channel value, so a value with no case here makes Awake
            // throw.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 	通知種別
        /// </summary>
        public enum Channel
        {
            Stamina,
            Errand,
        }

        #region private
        /// <summary>
        /// Immutable snapshot of one scheduled notification.
        /// </summary>
        private class Notification
        {
            public Notification(string title, string text, DateTime fireTime)
            {
                Title = title;
                Text = text;
                FireTime = fireTime;
            }
            public string Title { get; private set; }
            public string Text { get; private set; }
            public DateTime FireTime { get; private set; }
        }
        #endregion
    }
}

/*
 * Tracks a recommend ad through private callbacks that store the current ad name, publish the
 * unread count as a read-only reactive property and clear the open flag on close. Open does
 * nothing until an ad name has arrived, or while an ad is already open. Otherwise it marks the ad
 * open, arranges for onClosed to run once the flag turns false, and opens the named Recommend ad.
 */
using UniRx;
using UnityEngine;

using System;

namespace ValdeNor.Applilink
{
    public class CustomApplilinkListener : MonoBehaviour
    {
        private IntReactiveProperty unreadCount = new IntReactiveProperty();
        public IReadOnlyReactiveProperty<int> UnreadCount => unreadCount;

        private string adName;
        public bool IsReady => !string.IsNullOrEmpty(adName);

        private bool isOpen;

        public void Open(Action onClosed = null)
        {
            if (string.IsNullOrEmpty(adName))
            {
                return;
            }

            if (isOpen)
            {
                return;
            }

            isOpen = true;

            // The flag is polled every frame, and First ends the subscription after the first
            // false. So onClosed runs once per Open, after either a normal close or an error
            // close.
            this.ObserveEveryValueChanged(x => x.isOpen)
                .Where(x => !x)
                .First()
                .Subscribe(_ => { onClosed?.Invoke(); });

            var ad = UnityApplilink.GetAd<UnityApplilink.Recommend>(adName);
            UnityApplilink.Open(ad);
        }

        private void OnCurrentAdStart(string name)
        {
            adName = name;
        }

        private void OnCurrentAdUnreadCount(int unreadCount)
        {
            this.unreadCount.Value = unreadCount;
        }

        private void OnCurrentAdOpen()
        {
            UnityApplilinkPlugin.UnusedInStore();
        }

        private void OnCurrentAdClosed()
        {
            // Clearing the flag lets the pending Open subscription fire onClosed.
            isOpen = false;
        }

        private void OnCurrentAdClosedWithError(string error)
        {
            // The error path also clears the flag, so the onClosed callback still runs.
            isOpen = false;
        }
    }
}

/*
 * One home banner item. SetBanner stores the index, link, display time and tap callback and sets
 * the image, while the button subscription made on the first call reads the stored values at tap
 * time.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    /// <summary>
    /// ホームのバナー1枚分の表示
    /// </summary>
    public class HomeBannerSetting : MonoBehaviour
    {
        [SerializeField] private Image bannerImage;
        [SerializeField] private Button bannerButton;

        private string linkName;
        private int linkType;
        private Action<string, int> onTap;
        private bool isInit = false;

        /// <summary>バナーの番号</summary>
        public int BannerIndex { get; private set; }

        /// <summary>表示秒数（自動送りまで）</summary>
        public float DisplayTime { get; private set; }

        /// <summary>
        /// The carousel reuses items, so a later call replaces everything the item shows and what
        /// a tap opens.
        /// </summary>
        public void SetBanner(int index, int linkType, string linkName, Sprite sprite, float displayTime, Action<string, int> onTap)
        {
            BannerIndex = index;
            this.linkType = linkType;
            this.linkName = linkName;
            DisplayTime = displayTime;
            this.onTap = onTap;
            bannerImage.sprite = sprite;

            // isInit keeps the click subscription to a single one, however often the item is
            // reused.
            if (!isInit)
            {
                isInit = true;
                bannerButton.OnClickAsObservable().Subscribe(_ =>
                {
                    // A null callback makes the tap do nothing.
                    if (this.onTap != null)
                    {
                        // Reads the latest link and type, not the ones from the first call.
                        this.onTap(this.linkName, this.linkType);
                    }
                }).AddTo(this);
            }
        }
    }
}

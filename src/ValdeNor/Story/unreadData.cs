/*
 * Holds one unread flag per story category for the story screen: main, killer trick, soul link,
 * card and event. The response constructor sets a flag true only when that category's unread count
 * is above zero. The parameterless constructor leaves all flags false. Flags can only be changed
 * from outside through the Set methods, each of which overwrites exactly one flag with the given
 * value.
 */
using UnityEngine;

namespace ValdeNor.Story
{
    /// <summary>ストーリー画面未読情報</summary>
    public class UnreadData
    {
        /// <summary>
        /// All five flags keep their default of false.
        /// </summary>
        public UnreadData()
        {
        }

        /// <summary>コンストラクタ</summary>
        public UnreadData(VELBEVEX.Network.StoryUnreadList.ResponseBody.BasicData.UnreadStoryData unreadData)
        {
            // A count of 3 gives true. A count of 0, or any negative count, gives false.
            MainNotice = unreadData.MainStoryUnread > 0;
            KillerTrickNotice = unreadData.KillerTrickStoryUnread > 0;
            SoulLinkNotice = unreadData.SoulLinkStoryUnread > 0;
            CardNotice = unreadData.CardStoryUnread > 0;
            EventNotice = unreadData.EventStoryUnread > 0;
        }

        #region プロパティ
        /// <summary>メインストーリー未読情報</summary>
        public bool MainNotice { get; private set; }
        /// <summary>キラートリックストーリー未読情報</summary>
        public bool KillerTrickNotice { get; private set; }
        /// <summary>ソウルリンク未読情報</summary>
        public bool SoulLinkNotice { get; private set; }
        /// <summary>カードストーリー未読情報</summary>
        public bool CardNotice { get; private set; }
        /// <summary>イベントストーリー未読情報</summary>
        public bool EventNotice { get; private set; }
        #endregion

        /// <summary>メインストーリー未読情報の更新</summary>
        public void SetMainUnread(bool unread)
        {
            MainNotice = unread;
        }

        /// <summary>キラートリックストーリー未読情報の更新</summary>
        public void SetKillerTrickUnread(bool unread)
        {
            KillerTrickNotice = unread;
        }

        /// <summary>ソウルリンク未読情報の更新</summary>
        public void SetSoulLinkUnread(bool unread)
        {
            SoulLinkNotice = unread;
        }

        /// <summary>カードストーリー未読情報の更新</summary>
        public void SetCardUnread(bool unread)
        {
            CardNotice = unread;
        }
        /// <summary>
        /// Overwrites only the event story flag, like the other setters.
        /// </summary>
        public void SetEventUnread(bool unread)
        {
            EventNotice = unread;
        }
    }
}

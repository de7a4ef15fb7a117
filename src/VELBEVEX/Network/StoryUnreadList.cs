/*
 * Describes the story/unread_list call, which returns how many stories of each kind are unread. No
 * constructor is declared, so no request body is passed. BasicData wraps a single UnreadStoryData
 * object, which holds one int counter for each story list in this namespace.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/unread_list: how many stories of each kind are unread.
    /// </summary>
    public class StoryUnreadList : Command<StoryUnreadList.ResponseBody, StoryUnreadList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// unread_story is one object rather than an array, so every count arrives together
                /// in one response.
                /// </summary>
                [SerializeField] private UnreadStoryData unread_story;

                public UnreadStoryData UnreadStory => this.unread_story;

                /// <summary>
                /// The unread stories of each kind.
                /// </summary>
                [Serializable]
                public class UnreadStoryData
                {
                    /// <summary>
                    /// There is one counter for each of the main, card, killer trick, soul link and
                    /// event story lists; each value is passed through as received.
                    /// </summary>
                    [SerializeField] private int main_story_unread;
                    [SerializeField] private int card_story_unread;
                    [SerializeField] private int killer_trick_story_unread;
                    [SerializeField] private int soul_link_story_unread;
                    [SerializeField] private int event_story_unread;

                    public int MainStoryUnread => this.main_story_unread;
                    public int CardStoryUnread => this.card_story_unread;
                    public int KillerTrickStoryUnread => this.killer_trick_story_unread;
                    public int SoulLinkStoryUnread => this.soul_link_story_unread;
                    public int EventStoryUnread => this.event_story_unread;
                }
            }
        }
    }
}

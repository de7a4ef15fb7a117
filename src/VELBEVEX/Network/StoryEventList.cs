/*
 * Describes the story/event_list call, which returns each event together with its stories. No
 * constructor is declared, so no request body is passed. BasicData holds an array of EventData,
 * and each event carries its id, title, type, a flag for whether it is running, and an array of
 * StoryEventData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/event_list: the event stories.
    /// </summary>
    public class StoryEventList : Command<StoryEventList.ResponseBody, StoryEventList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private EventData[] event_list;

                public EventData[] EventList => this.event_list;

                /// <summary>
                /// An event and its stories.
                /// </summary>
                [Serializable]
                public class EventData
                {
                    [SerializeField] private int event_id;
                    [SerializeField] private string event_title;
                    [SerializeField] private int event_type;
                    /// <summary>
                    /// is_playing_event is a per-event flag, unlike the single is_event_active flag
                    /// that the shop responses carry.
                    /// </summary>
                    [SerializeField] private bool is_playing_event;
                    /// <summary>
                    /// story_event_list lists only the stories of this one event.
                    /// </summary>
                    [SerializeField] private StoryEventData[] story_event_list;

                    public int EventId => this.event_id;
                    public string EventTitle => this.event_title;
                    public int EventType => this.event_type;
                    public bool IsPlayingEvent => this.is_playing_event;
                    public StoryEventData[] StoryEventList => this.story_event_list;

                    /// <summary>
                    /// An event story.
                    /// </summary>
                    [Serializable]
                    public class StoryEventData
                    {
                        /// <summary>
                        /// open_value is kept as a bare int beside the story; this class does not
                        /// compare it with anything.
                        /// </summary>
                        [SerializeField] private int open_value;
                        /// <summary>
                        /// event_story uses the same CommonStory.StoryData type as the other story
                        /// lists.
                        /// </summary>
                        [SerializeField] private CommonStory.StoryData event_story;

                        public int OpenValue => this.open_value;
                        public CommonStory.StoryData EventStory => this.event_story;
                    }
                }
            }
        }
    }
}

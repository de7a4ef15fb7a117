/*
 * Builds the event/info request for one event id and describes its answer: the event's id, type,
 * status, story and period, plus two nested blocks. point_event carries the points, the next
 * reward threshold and the ranking place. exchange_event carries the exchange period flag, the
 * victories needed and the items on offer. Both blocks are declared on every answer, and nothing
 * in this class decides which one applies to a given event_type.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// event/info: an event's state, points and exchange.
    /// </summary>
    public class EventInfo : Command<EventInfo.ResponseBody, EventInfo.ResponseBody.BasicData>
    {
        public EventInfo(int eventId) : base(new RequestBody(eventId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int event_id;

            public RequestBody(int eventId)
            {
                this.event_id = eventId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Read from the answer, separately from the id passed to the constructor; nothing
                /// here checks that the two match.
                /// </summary>
                [SerializeField] private int event_id;
                /// <summary>
                /// event_type and event_status stay raw ints; no named values are mapped here.
                /// </summary>
                [SerializeField] private int event_type;
                [SerializeField] private int event_status;
                [SerializeField] private int story_id;
                /// <summary>
                /// A string kept as sent, not parsed into dates here.
                /// </summary>
                [SerializeField] private string duration;
                [SerializeField] private bool is_story_unread;
                [SerializeField] private PointEventData point_event;
                [SerializeField] private ExchangeEventData exchange_event;

                public int EventId => this.event_id;
                public int EventType => this.event_type;
                public int EventStatus => this.event_status;
                public int StoryId => this.story_id;
                public string Duration => this.duration;
                public bool IsStoryUnread => this.is_story_unread;
                public PointEventData PointEvent => this.point_event;
                public ExchangeEventData ExchangeEvent => this.exchange_event;

                /// <summary>
                /// The points of a point event.
                /// </summary>
                [Serializable]
                public class PointEventData
                {
                    [SerializeField] private int event_point;
                    /// <summary>
                    /// Sent as a separate value next to event_point; the gap between the two is not
                    /// computed here.
                    /// </summary>
                    [SerializeField] private int next_reward_point;
                    [SerializeField] private Common.RewardData[] next_available_reward_list;
                    /// <summary>
                    /// Nested inside the point block, so the ranking place can only be reached
                    /// through PointEvent.
                    /// </summary>
                    [SerializeField] private RankingEventData ranking_event;

                    public int EventPoint => this.event_point;
                    public int NextRewardPoint => this.next_reward_point;
                    public Common.RewardData[] NextAvailableRewardList => this.next_available_reward_list;
                    public RankingEventData RankingEvent => this.ranking_event;
                }

                /// <summary>
                /// The user's place in the ranking.
                /// </summary>
                [Serializable]
                public class RankingEventData
                {
                    [SerializeField] private int rank_order;

                    public int RankOrder => this.rank_order;
                }

                /// <summary>
                /// The exchange of an exchange event.
                /// </summary>
                [Serializable]
                public class ExchangeEventData
                {
                    [SerializeField] private bool is_exchange_period;
                    /// <summary>
                    /// An int count kept as sent; nothing here compares it with the user's
                    /// victories.
                    /// </summary>
                    [SerializeField] private int necessary_victory;
                    [SerializeField] private Common.ItemData[] exchange_item_list;

                    public bool IsExchangePeriod => this.is_exchange_period;
                    public int NecessaryVictory => this.necessary_victory;
                    public Common.ItemData[] ExchangeItemList => this.exchange_item_list;
                }
            }
        }
    }
}

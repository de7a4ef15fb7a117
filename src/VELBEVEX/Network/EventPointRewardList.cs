/*
 * Builds the event/point_reward_list request for one event id and describes its answer: the user's
 * current event points and one entry per point threshold. Each entry holds the points it needs,
 * whether it was received and its rewards. The received flag comes from the answer, and nothing
 * here compares event_point with required_point.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// event/point_reward_list: the rewards of an event's points.
    /// </summary>
    public class EventPointRewardList : Command<EventPointRewardList.ResponseBody, EventPointRewardList.ResponseBody.BasicData>
    {
        public EventPointRewardList(int eventId) : base(new RequestBody(eventId))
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
                /// The user's total as sent; the same key appears in the answer of
                /// EventRankingRewardList.
                /// </summary>
                [SerializeField] private int event_point;
                [SerializeField] private PointRewardData[] point_reward_list;

                public int EventPoint => this.event_point;
                public PointRewardData[] PointRewardList => this.point_reward_list;

                /// <summary>
                /// The rewards at a number of points.
                /// </summary>
                [Serializable]
                public class PointRewardData
                {
                    /// <summary>
                    /// The threshold for this entry; entries stay in the order the answer lists
                    /// them, with no sorting here.
                    /// </summary>
                    [SerializeField] private int required_point;
                    [SerializeField] private bool is_received_reward;
                    [SerializeField] private Common.RewardData[] reward_list;

                    public int RequiredPoint => this.required_point;
                    public bool IsReceivedReward => this.is_received_reward;
                    public Common.RewardData[] RewardList => this.reward_list;
                }
            }
        }
    }
}

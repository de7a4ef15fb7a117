/*
 * Describes the answer to event/ranking_reward_list, a call with no body of its own, since the
 * implicit constructor calls the base's parameterless one. The answer gives the user's points,
 * place and the rewards for each range of places.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// event/ranking_reward_list: the rewards of the ranking.
    /// </summary>
    public class EventRankingRewardList : Command<EventRankingRewardList.ResponseBody, EventRankingRewardList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private int event_point;
                /// <summary>
                /// A single int; nothing here looks it up against the ranges in
                /// ranking_reward_list.
                /// </summary>
                [SerializeField] private int rank_order;
                [SerializeField] private RankingRewardData[] ranking_reward_list;

                public int EventPoint => this.event_point;
                public int RankOrder => this.rank_order;
                public RankingRewardData[] RankingRewardList => this.ranking_reward_list;

                /// <summary>
                /// The rewards of a range of places.
                /// </summary>
                [Serializable]
                public class RankingRewardData
                {
                    /// <summary>
                    /// A string, not a number, so a range is kept as text and not parsed into
                    /// bounds here.
                    /// </summary>
                    [SerializeField] private string reward_order;
                    [SerializeField] private Common.RewardData[] reward_list;

                    public string RewardOrder => this.reward_order;
                    public Common.RewardData[] RewardList => this.reward_list;
                }
            }
        }
    }
}

/*
 * Command that asks for soul link level rewards for a set of characters. The constructor stores
 * the given character id array in a RequestBody. The response returns a flat list of per-level
 * entries, each wrapping a shared Common.RewardData with its level and a received flag.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// dancer/soul_link_reward_list: the rewards of a soul link's levels.
    /// </summary>
    public class DancerSoulLinkRewardList : Command<DancerSoulLinkRewardList.ResponseBody, DancerSoulLinkRewardList.ResponseBody.BasicData>
    {
        public DancerSoulLinkRewardList(int[] characterIds) : base(new RequestBody(characterIds))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// The caller's array is stored by reference, so later changes to it change the
            /// request.
            /// </summary>
            [SerializeField] private int[] character_ids;

            public RequestBody(int[] characterIds)
            {
                this.character_ids = characterIds;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Inside BasicData the bare name RewardData means the nested per-level type, not
                /// the Common.RewardData it wraps. The list is flat, with no character id on any
                /// entry.
                /// </summary>
                [SerializeField] private RewardData[] reward_list;

                public RewardData[] RewardList => this.reward_list;

                /// <summary>
                /// The reward of a level.
                /// </summary>
                [Serializable]
                public class RewardData
                {
                    [SerializeField] private int level;
                    [SerializeField] private bool is_received_reward;
                    [SerializeField] private Common.RewardData reward;

                    public int Level => this.level;
                    public bool IsReceivedReward => this.is_received_reward;
                    public Common.RewardData Reward => this.reward;
                }
            }
        }
    }
}

/*
 * Holds the request and response shapes for claiming the card chosen at the end of the tutorial.
 * The one card id goes into a RequestBody. The reply carries that card's data together with a
 * separate reward record.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// tutorial/get_reward: gives the card chosen at the end of the tutorial.
    /// </summary>
    public class TutorialGetReward : Command<TutorialGetReward.ResponseBody, TutorialGetReward.ResponseBody.BasicData>
    {
        public TutorialGetReward(int cardId) : base(new RequestBody(cardId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// This id is meant to be one of the CardId values returned by TutorialCompRewardList.
            /// </summary>
            [SerializeField] private int card_id;

            public RequestBody(int cardId)
            {
                this.card_id = cardId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private Common.CardData card_info;
                /// <summary>
                /// The reward is read alongside card_info, so the caller gets both the card and the
                /// reward record from a single reply.
                /// </summary>
                [SerializeField] private Common.RewardData reward;

                public Common.CardData CardInfo => this.card_info;
                public Common.RewardData Reward => this.reward;
            }
        }
    }
}

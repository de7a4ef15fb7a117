/*
 * Describes the story/event_play call, which sends an event id and a story id and receives the
 * story's reward. The constructor builds the RequestBody and hands it to the base Command.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/event_play: records an event story read and gives its reward.
    /// </summary>
    public class StoryEventPlay : Command<StoryEventPlay.ResponseBody, StoryEventPlay.ResponseBody.BasicData>
    {
        /// <summary>
        /// eventId and storyId are forwarded in that order, unchanged.
        /// </summary>
        public StoryEventPlay(int eventId, int storyId) : base(new RequestBody(eventId, storyId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int event_id;
            /// <summary>
            /// The story is picked by story_id together with event_id; StoryEventList's
            /// StoryEventData has no field of that name.
            /// </summary>
            [SerializeField] private int story_id;

            public RequestBody(int eventId, int storyId)
            {
                this.event_id = eventId;
                this.story_id = storyId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The reward arrives as Common.RewardData under the name story_reward.
                /// </summary>
                [SerializeField] private Common.RewardData story_reward;

                public Common.RewardData StoryReward => this.story_reward;
            }
        }
    }
}

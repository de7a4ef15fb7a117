/*
 * Describes the story/killer_trick_play call, which sends a character id, story number and story
 * type and receives the reward for that killer trick story. The constructor builds the RequestBody
 * from the three ints and hands it to the base Command.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/killer_trick_play: records a killer trick story read and gives its reward.
    /// </summary>
    public class StoryKillerTrickPlay : Command<StoryKillerTrickPlay.ResponseBody, StoryKillerTrickPlay.ResponseBody.BasicData>
    {
        /// <summary>
        /// The arguments pass in order, unchanged, into RequestBody, with characterId, storyNumber
        /// and storyType in that order.
        /// </summary>
        public StoryKillerTrickPlay(int characterId, int storyNumber, int storyType) : base(new RequestBody(characterId, storyNumber, storyType))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int character_id;
            [SerializeField] private int story_number;
            /// <summary>
            /// story_type is the one request field that StoryCardPlay does not send, which makes
            /// this request the card request plus a type.
            /// </summary>
            [SerializeField] private int story_type;

            public RequestBody(int characterId, int storyNumber, int storyType)
            {
                this.character_id = characterId;
                this.story_number = storyNumber;
                this.story_type = storyType;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The reward is a Common.RewardData, stored as story_killer_trick_reward.
                /// </summary>
                [SerializeField] private Common.RewardData story_killer_trick_reward;

                public Common.RewardData StoryKillerTrickReward => this.story_killer_trick_reward;
            }
        }
    }
}

/*
 * Describes the story/card_play call, which sends a character id and story number and receives the
 * reward for that card story. The constructor builds a RequestBody from both ints and hands it to
 * the base Command.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/card_play: records a card story read and gives its reward.
    /// </summary>
    public class StoryCardPlay : Command<StoryCardPlay.ResponseBody, StoryCardPlay.ResponseBody.BasicData>
    {
        /// <summary>
        /// Both ints go unchanged into RequestBody, with characterId first.
        /// </summary>
        public StoryCardPlay(int characterId, int storyNumber) : base(new RequestBody(characterId, storyNumber))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int character_id;
            /// <summary>
            /// The story is picked by story_number, not by the card_id that StoryCardList returns.
            /// </summary>
            [SerializeField] private int story_number;

            public RequestBody(int characterId, int storyNumber)
            {
                this.character_id = characterId;
                this.story_number = storyNumber;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The reward comes back as the shared Common.RewardData type, stored as
                /// story_card_reward.
                /// </summary>
                [SerializeField] private Common.RewardData story_card_reward;

                public Common.RewardData StoryCardReward => this.story_card_reward;
            }
        }
    }
}

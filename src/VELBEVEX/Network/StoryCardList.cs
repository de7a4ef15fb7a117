/*
 * Describes the story/card_list call, which returns every character's card stories. No constructor
 * is declared, so no request body is passed. The data nests in three levels, from BasicData
 * through CharacterData to StoryCardData, and each card story wraps a shared
 * CommonStory.StoryData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/card_list: the card stories of each character.
    /// </summary>
    public class StoryCardList : Command<StoryCardList.ResponseBody, StoryCardList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// There is one CharacterData per character, and each one groups that character's
                /// card stories under its character_id.
                /// </summary>
                [SerializeField] private CharacterData[] character_list;

                public CharacterData[] CharacterList => this.character_list;

                /// <summary>
                /// A character's card stories.
                /// </summary>
                [Serializable]
                public class CharacterData
                {
                    [SerializeField] private int character_id;
                    [SerializeField] private StoryCardData[] story_card_list;

                    public int CharacterId => this.character_id;
                    public StoryCardData[] StoryCardList => this.story_card_list;

                    /// <summary>
                    /// A card story.
                    /// </summary>
                    [Serializable]
                    public class StoryCardData
                    {
                        [SerializeField] private int card_id;
                        /// <summary>
                        /// story_type is an int kept beside card_id; StoryKillerTrickPlay takes a
                        /// story type with the same name in its request.
                        /// </summary>
                        [SerializeField] private int story_type;
                        /// <summary>
                        /// The story body uses the shared CommonStory.StoryData type, which the
                        /// event, killer trick, main and soul link lists also use.
                        /// </summary>
                        [SerializeField] private CommonStory.StoryData card_story;

                        public int CardId => this.card_id;
                        public int StoryType => this.story_type;
                        public CommonStory.StoryData CardStory => this.card_story;
                    }
                }
            }
        }
    }
}

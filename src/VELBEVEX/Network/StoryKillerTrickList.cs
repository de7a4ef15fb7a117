/*
 * Describes the story/killer_trick_list call, which returns for each character both its killer
 * trick stories and its soul link stories. No constructor is declared, so no request body is
 * passed. Each CharacterData holds two independent arrays, StoryKillerTrickData keyed by card_id
 * and StorySoulLinkData keyed by target_id, and both wrap CommonStory.StoryData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/killer_trick_list: the killer trick and soul link stories of each character.
    /// </summary>
    public class StoryKillerTrickList : Command<StoryKillerTrickList.ResponseBody, StoryKillerTrickList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private CharacterData[] character_list;

                public CharacterData[] CharacterList => this.character_list;

                /// <summary>
                /// A character's killer trick and soul link stories.
                /// </summary>
                [Serializable]
                public class CharacterData
                {
                    [SerializeField] private int character_id;
                    /// <summary>
                    /// The two arrays are separate fields, so their lengths and orders need not
                    /// match.
                    /// </summary>
                    [SerializeField] private StoryKillerTrickData[] story_killer_trick_list;
                    /// <summary>
                    /// This StorySoulLinkData is a different type from the one in
                    /// StorySoulLinkList, and it has no open_level field.
                    /// </summary>
                    [SerializeField] private StorySoulLinkData[] story_soul_link_list;

                    public int CharacterId => this.character_id;
                    public StoryKillerTrickData[] StoryKillerTrickList => this.story_killer_trick_list;
                    public StorySoulLinkData[] StorySoulLinkList => this.story_soul_link_list;

                    /// <summary>
                    /// A killer trick story.
                    /// </summary>
                    [Serializable]
                    public class StoryKillerTrickData
                    {
                        /// <summary>
                        /// card_id ties a killer trick story to a card, just as StoryCardData does
                        /// in StoryCardList.
                        /// </summary>
                        [SerializeField] private int card_id;
                        [SerializeField] private CommonStory.StoryData killer_trick_story;

                        public int CardId => this.card_id;
                        public CommonStory.StoryData KillerTrickStory => this.killer_trick_story;
                    }

                    /// <summary>
                    /// A soul link story.
                    /// </summary>
                    [Serializable]
                    public class StorySoulLinkData
                    {
                        [SerializeField] private int target_id;
                        /// <summary>
                        /// catch_copy is a plain string, shown by this class only through
                        /// CatchCopy.
                        /// </summary>
                        [SerializeField] private string catch_copy;
                        [SerializeField] private CommonStory.StoryData soul_link_story;

                        public int TargetId => this.target_id;
                        public string CatchCopy => this.catch_copy;
                        public CommonStory.StoryData SoulLinkStory => this.soul_link_story;
                    }
                }
            }
        }
    }
}

/*
 * Describes the story/soul_link_list call, which returns every character's soul link stories. No
 * constructor is declared, so no request body is passed. BasicData holds an array of
 * CharacterData, and each one holds an array of StorySoulLinkData with a target, an open level, a
 * catch copy and a CommonStory.StoryData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/soul_link_list: the soul link stories of each character.
    /// </summary>
    public class StorySoulLinkList : Command<StorySoulLinkList.ResponseBody, StorySoulLinkList.ResponseBody.BasicData>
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
                /// A character's soul link stories.
                /// </summary>
                [Serializable]
                public class CharacterData
                {
                    [SerializeField] private int character_id;
                    /// <summary>
                    /// This list carries only soul link stories, while StoryKillerTrickList puts
                    /// them alongside killer trick stories.
                    /// </summary>
                    [SerializeField] private StorySoulLinkData[] story_soul_link_list;

                    public int CharacterId => this.character_id;
                    public StorySoulLinkData[] StorySoulLinkList => this.story_soul_link_list;

                    /// <summary>
                    /// A soul link story.
                    /// </summary>
                    [Serializable]
                    public class StorySoulLinkData
                    {
                        /// <summary>
                        /// StorySoulLinkData here is its own type; it matches
                        /// StoryKillerTrickList's version except that it adds open_level.
                        /// </summary>
                        [SerializeField] private int target_id;
                        /// <summary>
                        /// open_level is carried as a plain int; nothing here checks it.
                        /// </summary>
                        [SerializeField] private int open_level;
                        [SerializeField] private string catch_copy;
                        /// <summary>
                        /// soul_link_story uses the shared CommonStory.StoryData type.
                        /// </summary>
                        [SerializeField] private CommonStory.StoryData soul_link_story;

                        public int TargetId => this.target_id;
                        public int OpenLevel => this.open_level;
                        public string CatchCopy => this.catch_copy;
                        public CommonStory.StoryData SoulLinkStory => this.soul_link_story;
                    }
                }
            }
        }
    }
}

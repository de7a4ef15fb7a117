/*
 * Static container that scopes the serialized StoryData type: a story's id, number, title, open
 * type, summary and character id list, all read back through getter-only properties.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// The story shapes that several commands share.
    /// </summary>
    public static class CommonStory
    {
        /// <summary>
        /// A story.
        /// </summary>
        [Serializable]
        public class StoryData
        {
            [SerializeField] private int story_id;
            [SerializeField] private int story_number;
            [SerializeField] private string story_title;
            [SerializeField] private int open_type;
            [SerializeField] private string summary;
            /// <summary>
            /// character_id_list is a single string, not an array, so any splitting into ids
            /// happens outside this type.
            /// </summary>
            [SerializeField] private string character_id_list;

            public int StoryId => this.story_id;
            public int StoryNumber => this.story_number;
            public string StoryTitle => this.story_title;
            public int OpenType => this.open_type;
            public string Summary => this.summary;
            public string CharacterIdList => this.character_id_list;
        }
    }
}

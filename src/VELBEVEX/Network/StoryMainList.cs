/*
 * Describes the story/main_list call, which returns the main story's chapters. No constructor is
 * declared, so no request body is passed. BasicData holds an array of ChapterData, and each
 * chapter has an id, a title and a MainData array that pairs an open_level with its
 * CommonStory.StoryData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// story/main_list: the main story's chapters.
    /// </summary>
    public class StoryMainList : Command<StoryMainList.ResponseBody, StoryMainList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// chapter_list keeps the order in which the chapters arrive; nothing here sorts
                /// it.
                /// </summary>
                [SerializeField] private ChapterData[] chapter_list;

                public ChapterData[] ChapterList => this.chapter_list;

                /// <summary>
                /// A chapter.
                /// </summary>
                [Serializable]
                public class ChapterData
                {
                    [SerializeField] private int chapter_id;
                    [SerializeField] private string chapter_title;
                    /// <summary>
                    /// main_list holds only the stories of this one chapter.
                    /// </summary>
                    [SerializeField] private MainData[] main_list;

                    public int ChapterId => this.chapter_id;
                    public string ChapterTitle => this.chapter_title;
                    public MainData[] MainList => this.main_list;

                    /// <summary>
                    /// A story of the chapter.
                    /// </summary>
                    [Serializable]
                    public class MainData
                    {
                        /// <summary>
                        /// open_level is a bare int; this class does not compare it with any player
                        /// level.
                        /// </summary>
                        [SerializeField] private int open_level;
                        /// <summary>
                        /// main_story uses the shared CommonStory.StoryData type.
                        /// </summary>
                        [SerializeField] private CommonStory.StoryData main_story;

                        public int OpenLevel => this.open_level;
                        public CommonStory.StoryData MainStory => this.main_story;
                    }
                }
            }
        }
    }
}

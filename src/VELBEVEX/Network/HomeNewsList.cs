/*
 * Defines the news-list call: it sends no request body of its own and reads back a response whose
 * data holds an array of news entries, each shaped by CommonNews.NewsData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// home/news_list: the news.
    /// </summary>
    public class HomeNewsList : Command<HomeNewsList.ResponseBody, HomeNewsList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Unity serializes a private [SerializeField] field under its own name, so this
                /// snake_case spelling is the key the list is read from.
                /// </summary>
                [SerializeField] private CommonNews.NewsData[] news_list;

                public CommonNews.NewsData[] NewsList => this.news_list;
            }
        }
    }
}

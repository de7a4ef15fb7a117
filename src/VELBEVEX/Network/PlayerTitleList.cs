/*
 * Defines the call that lists the user's titles. It sends no request body and reads back an array
 * of TitleData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// player/title_list: the titles the user has.
    /// </summary>
    public class PlayerTitleList : Command<PlayerTitleList.ResponseBody, PlayerTitleList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private TitleData[] title_list;

                public TitleData[] TitleList => this.title_list;

                /// <summary>
                /// A title.
                /// </summary>
                [Serializable]
                public class TitleData
                {
                    /// <summary>
                    /// Each entry carries only the title id, which is the int PlayerTitleChange
                    /// takes.
                    /// </summary>
                    [SerializeField] private int title_id;

                    public int TitleId => this.title_id;
                }
            }
        }
    }
}

/*
 * dance/item_info command. Unlike the other commands, it declares no constructor or RequestBody,
 * and its response data wraps an array of shared ItemData records.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// dance/item_info: the items a dance may use.
    /// </summary>
    public class DanceItemInfo : Command<DanceItemInfo.ResponseBody, DanceItemInfo.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private Common.ItemData[] dance_item_list;

                public Common.ItemData[] DanceItemList => this.dance_item_list;
            }
        }
    }
}

/*
 * Defines the call that lists the presents waiting to be claimed. It sends no request body of its
 * own. Each PresentData flattens its item into name, description, count, type and id, plus a
 * deadline. PresentId is an int like the ones HomePresentGet and HomePresentGetAll send, so
 * entries read here can feed those two calls.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// home/present_list: the presents to receive.
    /// </summary>
    public class HomePresentList : Command<HomePresentList.ResponseBody, HomePresentList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Unity serializes this array under its own field name, so the snake_case spelling
                /// must stay as it is.
                /// </summary>
                [SerializeField] private PresentData[] present_list;

                public PresentData[] PresentList => this.present_list;

                /// <summary>
                /// A present.
                /// </summary>
                [Serializable]
                public class PresentData
                {
                    [SerializeField] private int present_id;
                    [SerializeField] private string item_name;
                    [SerializeField] private string item_description;
                    [SerializeField] private int item_count;
                    [SerializeField] private int item_type;
                    [SerializeField] private int item_id;
                    /// <summary>
                    /// receipt_deadline stays a raw int; nothing here converts it into a date or
                    /// time, so readers of ReceiptDeadline must interpret it themselves.
                    /// </summary>
                    [SerializeField] private int receipt_deadline;

                    public int PresentId => this.present_id;
                    public string ItemName => this.item_name;
                    public string ItemDescription => this.item_description;
                    public int ItemCount => this.item_count;
                    public int ItemType => this.item_type;
                    public int ItemId => this.item_id;
                    public int ReceiptDeadline => this.receipt_deadline;
                }
            }
        }
    }
}

/*
 * Describes the answer to home/history_list, which sends no body: the class declares no
 * constructor, so the implicit one calls the base's parameterless constructor. The answer is a
 * flat list of received presents. Each entry gives the item's name, description, count, type and
 * id, and the date it was received.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// home/history_list: the presents received.
    /// </summary>
    public class HomeHistoryList : Command<HomeHistoryList.ResponseBody, HomeHistoryList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private HistoryData[] history_list;

                public HistoryData[] HistoryList => this.history_list;

                /// <summary>
                /// A present received.
                /// </summary>
                [Serializable]
                public class HistoryData
                {
                    /// <summary>
                    /// Two ids are kept: present_id for the entry, and item_id together with
                    /// item_type for the item it held.
                    /// </summary>
                    [SerializeField] private int present_id;
                    [SerializeField] private string item_name;
                    [SerializeField] private string item_description;
                    [SerializeField] private int item_count;
                    [SerializeField] private int item_type;
                    [SerializeField] private int item_id;
                    /// <summary>
                    /// A string kept as sent; the list is not sorted or parsed by it here.
                    /// </summary>
                    [SerializeField] private string receipt_date;

                    public int PresentId => this.present_id;
                    public string ItemName => this.item_name;
                    public string ItemDescription => this.item_description;
                    public int ItemCount => this.item_count;
                    public int ItemType => this.item_type;
                    public int ItemId => this.item_id;
                    public string ReceiptDate => this.receipt_date;
                }
            }
        }
    }
}

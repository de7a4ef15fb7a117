/*
 * Defines the call that claims several presents at once. The constructor passes the ids array
 * through a RequestBody to the Command base. The response carries one PresentData per entry, each
 * with its id, an integer receipt code and the granted reward. Unlike the single-present call, it
 * holds no card or limit-boost data.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// home/present_get_all: receives the presents.
    /// </summary>
    public class HomePresentGetAll : Command<HomePresentGetAll.ResponseBody, HomePresentGetAll.ResponseBody.BasicData>
    {
        public HomePresentGetAll(int[] presentIds) : base(new RequestBody(presentIds))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int[] present_ids;

            public RequestBody(int[] presentIds)
            {
                // Stores the caller's array itself, not a copy, so changes made to that array
                // afterwards are seen through present_ids.
                this.present_ids = presentIds;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private PresentData[] present_list;

                public PresentData[] PresentList => this.present_list;

                /// <summary>
                /// A present and how its receipt went.
                /// </summary>
                [Serializable]
                public class PresentData
                {
                    /// <summary>
                    /// Each entry repeats its present id, so a result can be matched to the id it
                    /// answers without relying on the list's order.
                    /// </summary>
                    [SerializeField] private int present_id;
                    [SerializeField] private int receive_message_type;
                    [SerializeField] private Common.RewardData present_info;

                    public int PresentId => this.present_id;
                    public int ReceiveMessageType => this.receive_message_type;
                    public Common.RewardData PresentInfo => this.present_info;
                }
            }
        }
    }
}

/*
 * Holds only a response shape, a single url string named garvetra_id_url. It has no request body
 * or constructor.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// user/transfer_get_url: the address of the transfer page.
    /// </summary>
    public class UserTransferGetUrl : Command<UserTransferGetUrl.ResponseBody, UserTransferGetUrl.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private string garvetra_id_url;

                public string GarvetraIdUrl => this.garvetra_id_url;
            }
        }
    }
}

/*
 * Holds only a response shape: a garvetra_id_url string and two bools. No request body is defined.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// user/transfer_info: how the user's transfer is set up.
    /// </summary>
    public class UserTransferInfo : Command<UserTransferInfo.ResponseBody, UserTransferInfo.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private string garvetra_id_url;
                /// <summary>
                /// The company and platform flags are separate, so both, one or neither can be set.
                /// </summary>
                [SerializeField] private bool registered_company;
                [SerializeField] private bool registered_platform;

                public string GarvetraIdUrl => this.garvetra_id_url;
                public bool RegisteredCompany => this.registered_company;
                public bool RegisteredPlatform => this.registered_platform;
            }
        }
    }
}

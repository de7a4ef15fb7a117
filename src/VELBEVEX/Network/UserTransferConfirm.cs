/*
 * Holds the request and response shapes that ask whether a transfer code is registered. The type
 * int and code string go into a RequestBody, and the reply is one bool.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// user/transfer_confirm: whether the transfer code is registered.
    /// </summary>
    public class UserTransferConfirm : Command<UserTransferConfirm.ResponseBody, UserTransferConfirm.ResponseBody.BasicData>
    {
        public UserTransferConfirm(int transferType, string transferCode) : base(new RequestBody(transferType, transferCode))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// The same pair of transfer_type and transfer_code is sent by UserTransferRegister, so
            /// a code can be checked here before or after it is registered there.
            /// </summary>
            [SerializeField] private int transfer_type;
            [SerializeField] private string transfer_code;

            public RequestBody(int transferType, string transferCode)
            {
                this.transfer_type = transferType;
                this.transfer_code = transferCode;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// A missing bool reads false by default, so false may also mean the field was
                /// absent.
                /// </summary>
                [SerializeField] private bool registered;

                public bool Registered => this.registered;
            }
        }
    }
}

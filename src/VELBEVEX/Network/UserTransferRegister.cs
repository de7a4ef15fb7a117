/*
 * Registers a transfer code with the same type and code fields that UserTransferConfirm sends. The
 * reply is an EmptyResponse.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// user/transfer_register: registers a transfer code.
    /// </summary>
    public class UserTransferRegister : Command<EmptyResponse, EmptyResponse.BasicData>
    {
        public UserTransferRegister(int transferType, string transferCode) : base(new RequestBody(transferType, transferCode))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// transfer_type is a plain int with no range check here.
            /// </summary>
            [SerializeField] private int transfer_type;
            [SerializeField] private string transfer_code;

            public RequestBody(int transferType, string transferCode)
            {
                this.transfer_type = transferType;
                this.transfer_code = transferCode;
            }
        }
    }
}

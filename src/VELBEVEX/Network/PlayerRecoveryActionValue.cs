/*
 * Defines the call that spends recovery items on the action value. The constructor puts the number
 * of items into a RequestBody for the Command base. The response returns the updated action value
 * and the recovery item data, the same pair PlayerActionValueInfo reads.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// player/recovery_action_value: uses recovery items on the action value.
    /// </summary>
    public class PlayerRecoveryActionValue : Command<PlayerRecoveryActionValue.ResponseBody, PlayerRecoveryActionValue.ResponseBody.BasicData>
    {
        public PlayerRecoveryActionValue(int itemCount) : base(new RequestBody(itemCount))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int item_count;

            public RequestBody(int itemCount)
            {
                // The count is stored as given; nothing here rejects zero, negative or oversized
                // values before they are sent.
                this.item_count = itemCount;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private ValdeNor.User.UserActionValueData action_value;
                [SerializeField] private Common.ItemData recovery_item;

                public ValdeNor.User.UserActionValueData ActionValue => this.action_value;
                public Common.ItemData RecoveryItem => this.recovery_item;
            }
        }
    }
}

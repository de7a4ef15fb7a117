/*
 * Defines the read-only query for the user's action value and the recovery item. It sends no
 * request body, and its data has the same two fields as the PlayerRecoveryActionValue response, so
 * both can update the same display.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// player/action_value_info: the action value and the recovery item.
    /// </summary>
    public class PlayerActionValueInfo : Command<PlayerActionValueInfo.ResponseBody, PlayerActionValueInfo.ResponseBody.BasicData>
    {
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

using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// user/entry: makes a user for this device; the answer carries its uid and pwd.
    /// </summary>
    public class UserEntry : Command<UserEntry.ResponseBody, UserEntry.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private string player_id;

                public string PlayerId => this.player_id;
            }
        }
    }
}

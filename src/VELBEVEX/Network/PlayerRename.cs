/*
 * Defines the call that changes the user's name: it sends the name in a RequestBody and uses
 * EmptyResponse, so no data is read back.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// player/rename: changes the user's name.
    /// </summary>
    public class PlayerRename : Command<EmptyResponse, EmptyResponse.BasicData>
    {
        public PlayerRename(string userName) : base(new RequestBody(userName))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private string user_name;

            public RequestBody(string userName)
            {
                // The string is stored as given; null, empty or over-long names are not checked
                // here.
                this.user_name = userName;
            }
        }
    }
}

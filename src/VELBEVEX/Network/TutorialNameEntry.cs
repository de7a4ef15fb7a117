/*
 * Sends a user name to name the user. The name travels in a RequestBody, and the reply is read as
 * an EmptyResponse with nothing to take from it.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// tutorial/name_entry: names the user.
    /// </summary>
    public class TutorialNameEntry : Command<EmptyResponse, EmptyResponse.BasicData>
    {
        public TutorialNameEntry(string userName) : base(new RequestBody(userName))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private string user_name;

            public RequestBody(string userName)
            {
                this.user_name = userName;
            }
        }
    }
}

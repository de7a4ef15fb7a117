/*
 * Sends the user name, adid and idfv in one RequestBody to end the tutorial. The reply is read as
 * an EmptyResponse, so it carries nothing for the caller.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// tutorial/end: ends the tutorial.
    /// </summary>
    public class TutorialEnd : Command<EmptyResponse, EmptyResponse.BasicData>
    {
        public TutorialEnd(string userName, string adid, string idfv) : base(new RequestBody(userName, adid, idfv))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// The three strings are stored exactly as passed, with no null or length checks.
            /// </summary>
            [SerializeField] private string user_name;
            [SerializeField] private string adid;
            [SerializeField] private string idfv;

            public RequestBody(string userName, string adid, string idfv)
            {
                this.user_name = userName;
                this.adid = adid;
                this.idfv = idfv;
            }
        }
    }
}

using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// The user block of a request: the user id and the session the server gave, taken from
    /// NetworkManager when the request is written.
    /// </summary>
    [Serializable]
    public class SessionUser : CommandBase.UserBase
    {
        [SerializeField] private string uid;
        [SerializeField] private string sessionid;

        public override void SetRequired()
        {
            this.uid = NetworkManager.Uid;
            this.sessionid = NetworkManager.SessionId;
        }
    }
}

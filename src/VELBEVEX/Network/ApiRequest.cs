using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// The request every command sends: the api block and the user's session block. A command with
    /// parameters derives from it and adds its own fields.
    /// </summary>
    [Serializable]
    public class ApiRequest : CommandBase.RequestBodyBase
    {
        [SerializeField] private CommandBase.ApiBase api;
        [SerializeField] private SessionUser user = new SessionUser();

        protected override CommandBase.ApiBase Api
        {
            get { return this.api; }
            set { this.api = value; }
        }

        protected override CommandBase.UserBase User
        {
            get { return this.user; }
            set { this.user = (SessionUser)value; }
        }
    }
}

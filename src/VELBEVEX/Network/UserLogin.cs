using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// user/login: logs the user in with the device's pwd; the answer carries the session.
    /// </summary>
    public class UserLogin : Command<UserLogin.ResponseBody, UserLogin.ResponseBody.BasicData>
    {
        /// <summary>
        /// Holds the request and response shapes for logging in. The constructor takes the pwd from
        /// NetworkManager.Pwd, so the user passes nothing in. The reply gives the player id, the
        /// tutorial progress and policy information. PolicyInformationData wraps one
        /// PolicyRevisionData holding a title and a url, so a reader goes
        /// PolicyInformation.PolicyRevision to reach them.
        /// </summary>
        public UserLogin() : base(new RequestBody(NetworkManager.Pwd))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// NetworkManager.Pwd is read when the command is constructed, so a value set
            /// afterwards is not seen by this instance.
            /// </summary>
            [SerializeField] private string pwd;

            public RequestBody(string pwd)
            {
                this.pwd = pwd;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private string player_id;
                [SerializeField] private int tutorial_progress;
                [SerializeField] private PolicyInformationData policy_information;

                public string PlayerId => this.player_id;
                public int TutorialProgress => this.tutorial_progress;
                public PolicyInformationData PolicyInformation => this.policy_information;

                /// <summary>
                /// The terms of use.
                /// </summary>
                [Serializable]
                public class PolicyInformationData
                {
                    /// <summary>
                    /// The revision is a nested object rather than a flat field, so its title and
                    /// url sit one level down.
                    /// </summary>
                    [SerializeField] private PolicyRevisionData policy_revision;

                    public PolicyRevisionData PolicyRevision => this.policy_revision;
                }

                /// <summary>
                /// A revision of the terms the user has not agreed to yet.
                /// </summary>
                [Serializable]
                public class PolicyRevisionData
                {
                    /// <summary>
                    /// The title and url are kept as the strings sent and are not parsed here.
                    /// </summary>
                    [SerializeField] private string title;
                    [SerializeField] private string url;

                    public string Title => this.title;
                    public string Url => this.url;
                }
            }
        }
    }
}

/*
 * Holds the request and response shapes for renaming a team. The team id and new name go into a
 * RequestBody, and the reply carries one string.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// team/name: renames a team.
    /// </summary>
    public class TeamName : Command<TeamName.ResponseBody, TeamName.ResponseBody.BasicData>
    {
        public TeamName(int teamId, string teamName) : base(new RequestBody(teamId, teamName))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int team_id;
            [SerializeField] private string team_name;

            public RequestBody(int teamId, string teamName)
            {
                this.team_id = teamId;
                this.team_name = teamName;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// This is the name the server sends back, which may differ from the one the caller
                /// sent.
                /// </summary>
                [SerializeField] private string team_name;

                public string TeamName => this.team_name;
            }
        }
    }
}

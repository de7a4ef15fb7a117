/*
 * Describes the team/favorite call, which sends a single team id and receives a team id back. The
 * constructor wraps that id in a RequestBody for the base Command.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// team/favorite: makes a team the favorite.
    /// </summary>
    public class TeamFavorite : Command<TeamFavorite.ResponseBody, TeamFavorite.ResponseBody.BasicData>
    {
        /// <summary>
        /// teamId is the only argument and is forwarded unchanged.
        /// </summary>
        public TeamFavorite(int teamId) : base(new RequestBody(teamId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int team_id;

            public RequestBody(int teamId)
            {
                this.team_id = teamId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The response returns team_id under the same name the request uses.
                /// </summary>
                [SerializeField] private int team_id;

                public int TeamId => this.team_id;
            }
        }
    }
}

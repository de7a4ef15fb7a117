/*
 * Describes the team/illust_change call, which sends a team id and position and receives whether
 * the illustration changed. The constructor builds the RequestBody and hands it to the base
 * Command.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// team/illust_change: switches the illustration of a team's dancer.
    /// </summary>
    public class TeamIllustChange : Command<TeamIllustChange.ResponseBody, TeamIllustChange.ResponseBody.BasicData>
    {
        /// <summary>
        /// Only the team and position are sent; no illustration id is part of the request.
        /// </summary>
        public TeamIllustChange(int teamId, int position) : base(new RequestBody(teamId, position))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int team_id;
            [SerializeField] private int position;

            public RequestBody(int teamId, int position)
            {
                this.team_id = teamId;
                this.position = position;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// is_illust_changed is the only value in the response; the team and position are
                /// not returned.
                /// </summary>
                [SerializeField] private bool is_illust_changed;

                public bool IsIllustChanged => this.is_illust_changed;
            }
        }
    }
}

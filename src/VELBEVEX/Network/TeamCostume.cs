/*
 * Describes the team/costume call, which sends a team id, a position and a costume id. The
 * constructor builds the RequestBody and hands it to the base Command. The response carries the
 * same three fields under the same names.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// team/costume: changes the costume of a team's dancer.
    /// </summary>
    public class TeamCostume : Command<TeamCostume.ResponseBody, TeamCostume.ResponseBody.BasicData>
    {
        /// <summary>
        /// The arguments pass unchanged, in the order team, position, costume.
        /// </summary>
        public TeamCostume(int teamId, int position, int costumeId) : base(new RequestBody(teamId, position, costumeId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int team_id;
            /// <summary>
            /// position is a bare int; this class sets no range on it.
            /// </summary>
            [SerializeField] private int position;
            [SerializeField] private int costume_id;

            public RequestBody(int teamId, int position, int costumeId)
            {
                this.team_id = teamId;
                this.position = position;
                this.costume_id = costumeId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The response fields mirror the request fields, so a caller can compare them to
                /// see what was applied.
                /// </summary>
                [SerializeField] private int team_id;
                [SerializeField] private int position;
                [SerializeField] private int costume_id;

                public int TeamId => this.team_id;
                public int Position => this.position;
                public int CostumeId => this.costume_id;
            }
        }
    }
}

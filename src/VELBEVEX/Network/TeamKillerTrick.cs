/*
 * Describes the team/killer_trick call, which sends a team id, a position and a killer trick id.
 * The constructor builds the RequestBody and hands it to the base Command.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// team/killer_trick: sets the killer trick of a team's dancer.
    /// </summary>
    public class TeamKillerTrick : Command<TeamKillerTrick.ResponseBody, TeamKillerTrick.ResponseBody.BasicData>
    {
        /// <summary>
        /// The arguments pass unchanged, in the order team, position, killer trick.
        /// </summary>
        public TeamKillerTrick(int teamId, int position, int killerTrickId) : base(new RequestBody(teamId, position, killerTrickId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int team_id;
            [SerializeField] private int position;
            /// <summary>
            /// killer_trick_id is the value being set for the dancer at position in team_id.
            /// </summary>
            [SerializeField] private int killer_trick_id;

            public RequestBody(int teamId, int position, int killerTrickId)
            {
                this.team_id = teamId;
                this.position = position;
                this.killer_trick_id = killerTrickId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Only killer_trick_id comes back; unlike TeamCostume, the response does not
                /// repeat the team or the position.
                /// </summary>
                [SerializeField] private int killer_trick_id;

                public int KillerTrickId => this.killer_trick_id;
            }
        }
    }
}

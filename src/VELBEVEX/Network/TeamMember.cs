/*
 * Holds the request and response shapes for placing a card in a team slot. The constructor packs
 * the team id, position and card id into a RequestBody and hands it to the Command base. The reply
 * gives the team's dancers as a DancerData array.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// team/member: puts a card into a team.
    /// </summary>
    public class TeamMember : Command<TeamMember.ResponseBody, TeamMember.ResponseBody.BasicData>
    {
        public TeamMember(int teamId, int position, int cardId) : base(new RequestBody(teamId, position, cardId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// Unity's serializer uses these private field names, so renaming one changes the key
            /// it is written under.
            /// </summary>
            [SerializeField] private int team_id;
            [SerializeField] private int position;
            [SerializeField] private int card_id;

            public RequestBody(int teamId, int position, int cardId)
            {
                this.team_id = teamId;
                this.position = position;
                this.card_id = cardId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Holds the whole dancer list after the change, not only the slot that was set.
                /// </summary>
                [SerializeField] private Common.TeamData.DancerData[] team_dancer_list;

                public Common.TeamData.DancerData[] TeamDancerList => this.team_dancer_list;
            }
        }
    }
}

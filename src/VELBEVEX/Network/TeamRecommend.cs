/*
 * Holds the request and response shapes for filling a team by recommendation. The constructor
 * takes the team id and two mode ints, packs them into a RequestBody, and the reply lists the
 * resulting dancers.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// team/recommend: fills a team as recommended.
    /// </summary>
    public class TeamRecommend : Command<TeamRecommend.ResponseBody, TeamRecommend.ResponseBody.BasicData>
    {
        public TeamRecommend(int teamId, int dancerChangeType, int recommendType) : base(new RequestBody(teamId, dancerChangeType, recommendType))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int team_id;
            /// <summary>
            /// dancer_change_type and recommend_type pass through as plain ints, and nothing here
            /// checks their range.
            /// </summary>
            [SerializeField] private int dancer_change_type;
            [SerializeField] private int recommend_type;

            public RequestBody(int teamId, int dancerChangeType, int recommendType)
            {
                this.team_id = teamId;
                this.dancer_change_type = dancerChangeType;
                this.recommend_type = recommendType;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The key here is dancer_list, while TeamMember's reply uses team_dancer_list for
                /// the same element type.
                /// </summary>
                [SerializeField] private Common.TeamData.DancerData[] dancer_list;

                public Common.TeamData.DancerData[] DancerList => this.dancer_list;
            }
        }
    }
}

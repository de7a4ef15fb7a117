/*
 * Builds the event/mission_receive request for one mission id and describes its answer: the
 * receive date, one reward and one following mission. Unlike EventMissionBulkReceive, every part
 * of this answer is a single object rather than an array.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// event/mission_receive: receives a mission's reward.
    /// </summary>
    public class EventMissionReceive : Command<EventMissionReceive.ResponseBody, EventMissionReceive.ResponseBody.BasicData>
    {
        public EventMissionReceive(int missionId) : base(new RequestBody(missionId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int mission_id;

            public RequestBody(int missionId)
            {
                this.mission_id = missionId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// A string kept as sent, not parsed here.
                /// </summary>
                [SerializeField] private string receive_date;
                [SerializeField] private Common.RewardData mission_reward;
                /// <summary>
                /// A single MissionData, not an array, so this answer holds at most one following
                /// mission.
                /// </summary>
                [SerializeField] private CommonMission.MissionData next_mission;

                public string ReceiveDate => this.receive_date;
                public Common.RewardData MissionReward => this.mission_reward;
                public CommonMission.MissionData NextMission => this.next_mission;
            }
        }
    }
}

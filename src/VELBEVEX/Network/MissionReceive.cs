/*
 * Defines the call that claims the reward of a single mission. The constructor puts a mission id
 * and a mission type into a RequestBody for the Command base. The response holds the one reward
 * granted, the receive date as a string, and a ReceiveMissionData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// mission/receive: receives a mission's reward.
    /// </summary>
    public class MissionReceive : Command<MissionReceive.ResponseBody, MissionReceive.ResponseBody.BasicData>
    {
        /// <summary>
        /// The mission id comes before the type, while MissionBulkReceive takes the type first; all
        /// arguments are ints, so a swapped call still compiles.
        /// </summary>
        public MissionReceive(int missionId, int missionType) : base(new RequestBody(missionId, missionType))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int mission_id;
            [SerializeField] private int mission_type;

            public RequestBody(int missionId, int missionType)
            {
                this.mission_id = missionId;
                this.mission_type = missionType;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// receive_date is left as an unparsed string, as in MissionBulkReceive.
                /// </summary>
                [SerializeField] private string receive_date;
                [SerializeField] private Common.RewardData mission_reward;
                [SerializeField] private CommonMission.ReceiveMissionData receive_mission;

                public string ReceiveDate => this.receive_date;
                public Common.RewardData MissionReward => this.mission_reward;
                public CommonMission.ReceiveMissionData ReceiveMission => this.receive_mission;
            }
        }
    }
}

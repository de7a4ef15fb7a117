/*
 * Defines the call that claims the rewards of many missions in one request. The constructor packs
 * a mission type and a character id into a RequestBody for the Command base. The response returns
 * every granted reward as an array, the receive date as a string, and a ReceiveMissionData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// mission/bulk_receive: receives the rewards of a tab's missions.
    /// </summary>
    public class MissionBulkReceive : Command<MissionBulkReceive.ResponseBody, MissionBulkReceive.ResponseBody.BasicData>
    {
        /// <summary>
        /// The mission type comes first and the character id second; both are ints, so swapped
        /// arguments still compile and send the wrong request.
        /// </summary>
        public MissionBulkReceive(int missionType, int characterId) : base(new RequestBody(missionType, characterId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int mission_type;
            [SerializeField] private int character_id;

            public RequestBody(int missionType, int characterId)
            {
                this.mission_type = missionType;
                this.character_id = characterId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// receive_date is kept as an unparsed string.
                /// </summary>
                [SerializeField] private string receive_date;
                [SerializeField] private Common.RewardData[] mission_reward_list;
                [SerializeField] private CommonMission.ReceiveMissionData receive_mission;

                public string ReceiveDate => this.receive_date;
                public Common.RewardData[] MissionRewardList => this.mission_reward_list;
                public CommonMission.ReceiveMissionData ReceiveMission => this.receive_mission;
            }
        }
    }
}

/*
 * Builds the event/mission_bulk_receive request from several mission ids and describes its answer:
 * when the rewards were received, the rewards as a list, and the missions that follow. It is the
 * many-mission form of EventMissionReceive, with arrays where that class has single values.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// event/mission_bulk_receive: receives the rewards of the missions.
    /// </summary>
    public class EventMissionBulkReceive : Command<EventMissionBulkReceive.ResponseBody, EventMissionBulkReceive.ResponseBody.BasicData>
    {
        public EventMissionBulkReceive(int[] missionIds) : base(new RequestBody(missionIds))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int[] mission_ids;

            public RequestBody(int[] missionIds)
            {
                // Kept by reference, not copied, so later edits to the caller's array show up in
                // this body.
                this.mission_ids = missionIds;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private string receive_date;
                [SerializeField] private Common.RewardData[] mission_reward_list;
                [SerializeField] private CommonMission.MissionData[] next_mission_list;

                public string ReceiveDate => this.receive_date;
                public Common.RewardData[] MissionRewardList => this.mission_reward_list;
                public CommonMission.MissionData[] NextMissionList => this.next_mission_list;
            }
        }
    }
}

/*
 * Defines the call that lists coach missions. It sends no request body and reads back a
 * ReceiveMissionData together with an array of CommonMission.MissionData, the same mission type
 * the other mission lists use.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// mission/coach_list: the coach missions.
    /// </summary>
    public class MissionCoachList : Command<MissionCoachList.ResponseBody, MissionCoachList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private CommonMission.ReceiveMissionData receive_mission;
                [SerializeField] private CommonMission.MissionData[] coach_mission_list;

                public CommonMission.ReceiveMissionData ReceiveMission => this.receive_mission;
                public CommonMission.MissionData[] CoachMissionList => this.coach_mission_list;
            }
        }
    }
}

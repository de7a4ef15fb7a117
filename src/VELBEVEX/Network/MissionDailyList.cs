/*
 * Defines the call that lists daily missions. It sends no request body and reads back the
 * missions, a ReceiveMissionData and reset information. The reset time arrives both as a string
 * and as a remaining hour-and-minute pair.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// mission/daily_list: the daily missions.
    /// </summary>
    public class MissionDailyList : Command<MissionDailyList.ResponseBody, MissionDailyList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private CommonMission.ReceiveMissionData receive_mission;
                [SerializeField] private CommonMission.MissionData[] daily_mission_list;
                /// <summary>
                /// reset_time and the remaining hours and minutes are separate fields; nothing here
                /// derives one from the other or keeps them in step.
                /// </summary>
                [SerializeField] private string reset_time;
                [SerializeField] private int remaining_time_hour;
                [SerializeField] private int remaining_time_minute;

                public CommonMission.ReceiveMissionData ReceiveMission => this.receive_mission;
                public CommonMission.MissionData[] DailyMissionList => this.daily_mission_list;
                public string ResetTime => this.reset_time;
                public int RemainingTimeHour => this.remaining_time_hour;
                public int RemainingTimeMinute => this.remaining_time_minute;
            }
        }
    }
}

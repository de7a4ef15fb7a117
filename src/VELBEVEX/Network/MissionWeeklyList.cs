/*
 * Defines the call that lists weekly missions per character. It sends no request body. It reads
 * back the same character mission arrays as MissionDancerList, plus reset information: a
 * reset-time string and a remaining time split into days, hours and minutes.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// mission/weekly_list: the weekly missions of each character.
    /// </summary>
    public class MissionWeeklyList : Command<MissionWeeklyList.ResponseBody, MissionWeeklyList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private CommonMission.ReceiveMissionData receive_mission;
                [SerializeField] private CommonMission.CharacterMissionData[] weekly_mission_list;
                [SerializeField] private CommonMission.CharacterReceiveMissionData[] receive_character_list;
                [SerializeField] private string reset_time;
                /// <summary>
                /// The remaining time arrives as three separate ints that nothing here combines; if
                /// they are parts of one span, 1 day, 2 hours and 30 minutes give 1*1440 + 2*60 +
                /// 30 = 1590 minutes.
                /// </summary>
                [SerializeField] private int remaining_time_day;
                [SerializeField] private int remaining_time_hour;
                [SerializeField] private int remaining_time_minute;

                public CommonMission.ReceiveMissionData ReceiveMission => this.receive_mission;
                public CommonMission.CharacterMissionData[] WeeklyMissionList => this.weekly_mission_list;
                public CommonMission.CharacterReceiveMissionData[] ReceiveCharacterList => this.receive_character_list;
                public string ResetTime => this.reset_time;
                public int RemainingTimeDay => this.remaining_time_day;
                public int RemainingTimeHour => this.remaining_time_hour;
                public int RemainingTimeMinute => this.remaining_time_minute;
            }
        }
    }
}

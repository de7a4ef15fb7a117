/*
 * Defines the call that lists missions grouped per character. It sends no request body. Its data
 * pairs a shared ReceiveMissionData with two arrays: CharacterMissionData for the missions and
 * CharacterReceiveMissionData per character.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// mission/dancer_list: the missions of each dancer.
    /// </summary>
    public class MissionDancerList : Command<MissionDancerList.ResponseBody, MissionDancerList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private CommonMission.ReceiveMissionData receive_mission;
                [SerializeField] private CommonMission.CharacterMissionData[] dancer_mission_list;
                /// <summary>
                /// Each of the two arrays is serialized under its own field name, and nothing here
                /// requires them to have matching lengths or order.
                /// </summary>
                [SerializeField] private CommonMission.CharacterReceiveMissionData[] receive_character_list;

                public CommonMission.ReceiveMissionData ReceiveMission => this.receive_mission;
                public CommonMission.CharacterMissionData[] DancerMissionList => this.dancer_mission_list;
                public CommonMission.CharacterReceiveMissionData[] ReceiveCharacterList => this.receive_character_list;
            }
        }
    }
}

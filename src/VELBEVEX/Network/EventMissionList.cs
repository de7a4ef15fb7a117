/*
 * Builds the event/mission_list request for one event id and reads back a duration string and the
 * missions, typed as the shared CommonMission.MissionData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// event/mission_list: an event's missions.
    /// </summary>
    public class EventMissionList : Command<EventMissionList.ResponseBody, EventMissionList.ResponseBody.BasicData>
    {
        public EventMissionList(int eventId) : base(new RequestBody(eventId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int event_id;

            public RequestBody(int eventId)
            {
                this.event_id = eventId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Kept as the string the answer carries; no date parsing happens here.
                /// </summary>
                [SerializeField] private string duration;
                /// <summary>
                /// Uses the same MissionData type as the next missions of the receive calls, so
                /// entries from any of them can be handled alike.
                /// </summary>
                [SerializeField] private CommonMission.MissionData[] mission_list;

                public string Duration => this.duration;
                public CommonMission.MissionData[] MissionList => this.mission_list;
            }
        }
    }
}

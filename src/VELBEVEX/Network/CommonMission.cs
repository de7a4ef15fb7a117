/*
 * Static container that scopes four serialized mission shapes used together. CharacterMissionData
 * groups MissionData entries under a character id, and each MissionData nests an ItemData as its
 * reward. ReceiveMissionData and CharacterReceiveMissionData hold flags telling which tabs or
 * characters have rewards waiting. None of these types has setters, so all values come from
 * serialization.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// The mission shapes that several commands share.
    /// </summary>
    public static class CommonMission
    {
        /// <summary>
        /// A mission, its progress and its reward.
        /// </summary>
        [Serializable]
        public class MissionData
        {
            [SerializeField] private int mission_id;
            [SerializeField] private string mission_description;
            /// <summary>
            /// state is a raw int code, and no meaning is given to its values here.
            /// </summary>
            [SerializeField] private int state;
            /// <summary>
            /// achievement_num and max_achievement_num are stored separately. Progress such as 3 of
            /// 5 is just whatever the two fields hold, and neither is clamped by the other.
            /// </summary>
            [SerializeField] private int achievement_num;
            [SerializeField] private int max_achievement_num;
            /// <summary>
            /// The achievement date stays a string and is never parsed here.
            /// </summary>
            [SerializeField] private string achievement_date;
            [SerializeField] private Common.ItemData mission_reward;

            public int MissionId => this.mission_id;
            public string MissionDescription => this.mission_description;
            public int State => this.state;
            public int AchievementNum => this.achievement_num;
            public int MaxAchievementNum => this.max_achievement_num;
            public string AchievementDate => this.achievement_date;
            public Common.ItemData MissionReward => this.mission_reward;
        }

        /// <summary>
        /// Which mission tabs have rewards to receive.
        /// </summary>
        [Serializable]
        public class ReceiveMissionData
        {
            /// <summary>
            /// These are four independent flags, one per tab, and more than one can be true at
            /// once.
            /// </summary>
            [SerializeField] private bool is_daily;
            [SerializeField] private bool is_weekly;
            [SerializeField] private bool is_dancer;
            [SerializeField] private bool is_coach;

            public bool IsDaily => this.is_daily;
            public bool IsWeekly => this.is_weekly;
            public bool IsDancer => this.is_dancer;
            public bool IsCoach => this.is_coach;
        }

        /// <summary>
        /// The missions of one character.
        /// </summary>
        [Serializable]
        public class CharacterMissionData
        {
            [SerializeField] private int character_id;
            [SerializeField] private MissionData[] mission_list;

            public int CharacterId => this.character_id;
            public MissionData[] MissionList => this.mission_list;
        }

        /// <summary>
        /// Whether one character has rewards to receive.
        /// </summary>
        [Serializable]
        public class CharacterReceiveMissionData
        {
            [SerializeField] private int character_id;
            [SerializeField] private bool is_receive;

            public int CharacterId => this.character_id;
            public bool IsReceive => this.is_receive;
        }
    }
}

/*
 * Defines the call that lists the music that can be danced and the boost state. It sends no
 * request body. The response nests its data: each DanceMusicData joins a MusicInfoData, the field
 * it plays on, an AudienceRequestData and one MusicLevelData per difficulty, and each level
 * carries its own works missions. A separate BoostInfoData gives the remaining boost count and the
 * field it belongs to. All of these nested types sit inside BasicData, so outside code names them
 * through MusicList.ResponseBody.BasicData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// music/list: the music to dance and the boost.
    /// </summary>
    public class MusicList : Command<MusicList.ResponseBody, MusicList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Unity serializes both fields under their own names, and each nested class
                /// carries [Serializable] so the serializer can fill it as an object.
                /// </summary>
                [SerializeField] private DanceMusicData[] dance_music_list;
                [SerializeField] private BoostInfoData boost_info;

                public DanceMusicData[] DanceMusicList => this.dance_music_list;
                public BoostInfoData BoostInfo => this.boost_info;

                /// <summary>
                /// A piece of music, its field and its levels.
                /// </summary>
                [Serializable]
                public class DanceMusicData
                {
                    [SerializeField] private MusicInfoData music_info;
                    [SerializeField] private int field_id;
                    [SerializeField] private string field_name;
                    [SerializeField] private string location_name;
                    [SerializeField] private string field_image_name;
                    [SerializeField] private AudienceRequestData audience_request;
                    /// <summary>
                    /// Holds one entry per difficulty; nothing here orders the array or forbids two
                    /// entries with the same music_level.
                    /// </summary>
                    [SerializeField] private MusicLevelData[] music_level_list;

                    public MusicInfoData MusicInfo => this.music_info;
                    public int FieldId => this.field_id;
                    public string FieldName => this.field_name;
                    public string LocationName => this.location_name;
                    public string FieldImageName => this.field_image_name;
                    public AudienceRequestData AudienceRequest => this.audience_request;
                    public MusicLevelData[] MusicLevelList => this.music_level_list;
                }

                /// <summary>
                /// The music.
                /// </summary>
                [Serializable]
                public class MusicInfoData
                {
                    [SerializeField] private int music_id;
                    [SerializeField] private string music_name;

                    public int MusicId => this.music_id;
                    public string MusicName => this.music_name;
                }

                /// <summary>
                /// What the audience asks for.
                /// </summary>
                [Serializable]
                public class AudienceRequestData
                {
                    /// <summary>
                    /// The three audience values are plain ints with no range enforced here; they
                    /// are read as given.
                    /// </summary>
                    [SerializeField] private int active;
                    [SerializeField] private int stylish;
                    [SerializeField] private int elegant;

                    public int Active => this.active;
                    public int Stylish => this.stylish;
                    public int Elegant => this.elegant;
                }

                /// <summary>
                /// A difficulty of the music.
                /// </summary>
                [Serializable]
                public class MusicLevelData
                {
                    /// <summary>
                    /// master_id is the only id on a level entry, so code that tells levels apart
                    /// uses MasterId and not MusicLevel.
                    /// </summary>
                    [SerializeField] private int master_id;
                    [SerializeField] private int music_level;
                    [SerializeField] private int behavior_cost;
                    [SerializeField] private int high_score;
                    /// <summary>
                    /// Reuses CommonMission.MissionData, the type the daily and coach mission lists
                    /// carry, so the same mission-reading code can handle these per-level missions.
                    /// </summary>
                    [SerializeField] private CommonMission.MissionData[] works_mission_list;

                    public int MasterId => this.master_id;
                    public int MusicLevel => this.music_level;
                    public int BehaviorCost => this.behavior_cost;
                    public int HighScore => this.high_score;
                    public CommonMission.MissionData[] WorksMissionList => this.works_mission_list;
                }

                /// <summary>
                /// The boost left and its field.
                /// </summary>
                [Serializable]
                public class BoostInfoData
                {
                    /// <summary>
                    /// remaining_count is a raw int; a zero or negative value is not checked here.
                    /// </summary>
                    [SerializeField] private int remaining_count;
                    [SerializeField] private FieldInfoData field_info;

                    public int RemainingCount => this.remaining_count;
                    public FieldInfoData FieldInfo => this.field_info;
                }

                /// <summary>
                /// A field.
                /// </summary>
                [Serializable]
                public class FieldInfoData
                {
                    [SerializeField] private int field_id;
                    [SerializeField] private string field_name;

                    public int FieldId => this.field_id;
                    public string FieldName => this.field_name;
                }
            }
        }
    }
}

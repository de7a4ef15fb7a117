/*
 * Command that starts a dance battle. The constructor packs the chosen music, team, field, item
 * ids and boost flag into a RequestBody for the base Command, and the two generic arguments type
 * the response. The response describes the battle to play: the music and field, a demo level, a
 * list of attribute changes, the user's dancers, the rival team and auto play settings. Nested
 * types shape each part and reuse the shared Common records for skills, dancers and killer tricks.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// dance/play: starts a dance battle.
    /// </summary>
    public class DancePlay : Command<DancePlay.ResponseBody, DancePlay.ResponseBody.BasicData>
    {
        /// <summary>
        /// Arguments pass through unchanged and nothing is validated here, so a null useItemIds
        /// reaches the request as is.
        /// </summary>
        public DancePlay(int musicMasterId, int teamId, int fieldId, int[] useItemIds, bool isBoost) : base(new RequestBody(musicMasterId, teamId, fieldId, useItemIds, isBoost))
        {
        }

        /// <summary>
        /// Request fields are written once in the constructor and have no getters, so this object
        /// exists only to be serialized.
        /// </summary>
        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int music_master_id;
            [SerializeField] private int team_id;
            [SerializeField] private int field_id;
            /// <summary>
            /// The caller's array is stored by reference, not copied, so changing it after
            /// construction changes what this request holds.
            /// </summary>
            [SerializeField] private int[] use_item_ids;
            [SerializeField] private bool is_boost;

            public RequestBody(int musicMasterId, int teamId, int fieldId, int[] useItemIds, bool isBoost)
            {
                this.music_master_id = musicMasterId;
                this.team_id = teamId;
                this.field_id = fieldId;
                this.use_item_ids = useItemIds;
                this.is_boost = isBoost;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The response carries music_id as its own field, apart from the music_master_id
                /// that was sent.
                /// </summary>
                [SerializeField] private int music_id;
                [SerializeField] private string field_name;
                [SerializeField] private DemoLevelData demo_level;
                [SerializeField] private MusicAttributeData[] music_attribute_list;
                [SerializeField] private SelectDancerData[] select_dancer_list;
                [SerializeField] private RivalTeamInfoData rival_team_info;
                [SerializeField] private AutoPlayInfoData auto_play_info;

                public int MusicId => this.music_id;
                public string FieldName => this.field_name;
                public DemoLevelData DemoLevel => this.demo_level;
                public MusicAttributeData[] MusicAttributeList => this.music_attribute_list;
                public SelectDancerData[] SelectDancerList => this.select_dancer_list;
                public RivalTeamInfoData RivalTeamInfo => this.rival_team_info;
                public AutoPlayInfoData AutoPlayInfo => this.auto_play_info;

                /// <summary>
                /// The demo live's order and its opening and ending.
                /// </summary>
                [Serializable]
                public class DemoLevelData
                {
                    /// <summary>
                    /// The demo character order arrives as a single string rather than an int
                    /// array, so parsing it is left to callers.
                    /// </summary>
                    [SerializeField] private string demo_character_list;
                    [SerializeField] private int opening_id;
                    [SerializeField] private int ending_id;

                    public string DemoCharacterList => this.demo_character_list;
                    public int OpeningId => this.opening_id;
                    public int EndingId => this.ending_id;
                }

                /// <summary>
                /// A change of the field's attribute during the music.
                /// </summary>
                [Serializable]
                public class MusicAttributeData
                {
                    [SerializeField] private int music_attribute;
                    /// <summary>
                    /// change_time is a float, while the other timing values, such as effect_time
                    /// in UseSkillData, are ints.
                    /// </summary>
                    [SerializeField] private float change_time;
                    [SerializeField] private int fever_probability;

                    public int MusicAttribute => this.music_attribute;
                    public float ChangeTime => this.change_time;
                    public int FeverProbability => this.fever_probability;
                }

                /// <summary>
                /// A dancer of the user's team and its values.
                /// </summary>
                [Serializable]
                public class SelectDancerData
                {
                    /// <summary>
                    /// SelectDancerData carries only the three values and a skill; unlike the rival
                    /// DancerData, it has no card, character or costume id.
                    /// </summary>
                    [SerializeField] private int active;
                    [SerializeField] private int stylish;
                    [SerializeField] private int elegant;
                    /// <summary>
                    /// This is the same UseSkillData type as the rival dancers' skill field.
                    /// </summary>
                    [SerializeField] private Common.UseSkillData skill_info;

                    public int Active => this.active;
                    public int Stylish => this.stylish;
                    public int Elegant => this.elegant;
                    public Common.UseSkillData SkillInfo => this.skill_info;
                }

                /// <summary>
                /// The rival team.
                /// </summary>
                [Serializable]
                public class RivalTeamInfoData
                {
                    [SerializeField] private Common.RivalTeamData.DancerData[] dancer_list;
                    [SerializeField] private RivalKillerTrickData rival_killer_trick;
                    /// <summary>
                    /// RivalTeamInfoData and AutoPlayInfoData each carry their own
                    /// evaluate_probabilities array, and the two are separate fields that may
                    /// differ.
                    /// </summary>
                    [SerializeField] private int[] evaluate_probabilities;
                    [SerializeField] private bool is_use;

                    public Common.RivalTeamData.DancerData[] DancerList => this.dancer_list;
                    public RivalKillerTrickData RivalKillerTrick => this.rival_killer_trick;
                    public int[] EvaluateProbabilities => this.evaluate_probabilities;
                    public bool IsUse => this.is_use;

                    /// <summary>
                    /// The rival's killer trick and who makes it.
                    /// </summary>
                    [Serializable]
                    public class RivalKillerTrickData : Common.KillerTrickData
                    {
                        /// <summary>
                        /// Because this type inherits KillerTrickData, Unity serializes the five
                        /// base fields (id, name, description, is_long, is_trio) alongside these
                        /// four, so one record holds both the trick and who makes it.
                        /// </summary>
                        [SerializeField] private int generator_id;
                        [SerializeField] private int main_partner_id;
                        [SerializeField] private int generate_timing;
                        /// <summary>
                        /// Only the rival trick has is_booking; the auto play's UseKillerTrickData
                        /// has the other three fields but neither this flag nor any trick details.
                        /// </summary>
                        [SerializeField] private bool is_booking;

                        public int GeneratorId => this.generator_id;
                        public int MainPartnerId => this.main_partner_id;
                        public int GenerateTiming => this.generate_timing;
                        public bool IsBooking => this.is_booking;
                    }
                }

                /// <summary>
                /// How an auto play goes.
                /// </summary>
                [Serializable]
                public class AutoPlayInfoData
                {
                    [SerializeField] private int[] evaluate_probabilities;
                    [SerializeField] private UseKillerTrickData use_killer_trick;

                    public int[] EvaluateProbabilities => this.evaluate_probabilities;
                    public UseKillerTrickData UseKillerTrick => this.use_killer_trick;

                    /// <summary>
                    /// The killer trick of an auto play.
                    /// </summary>
                    [Serializable]
                    public class UseKillerTrickData
                    {
                        /// <summary>
                        /// These fields repeat the generator, partner and timing fields of
                        /// RivalKillerTrickData. This type does not inherit KillerTrickData,
                        /// though, so it carries no trick id, name or flags.
                        /// </summary>
                        [SerializeField] private int generator_id;
                        [SerializeField] private int main_partner_id;
                        [SerializeField] private int generate_timing;

                        public int GeneratorId => this.generator_id;
                        public int MainPartnerId => this.main_partner_id;
                        public int GenerateTiming => this.generate_timing;
                    }
                }
            }
        }
    }
}

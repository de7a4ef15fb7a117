/*
 * Describes the answer to home/index, a call with no body of its own: the class declares no
 * constructor, so the implicit one calls the base's parameterless constructor. The answer gathers
 * in one place the counts and flags, the login bonuses, news, banners, errand state, voice lines
 * and the user's values. The user's values are typed as ValdeNor.User.UserActionValueData. Both
 * kinds of login bonus share one nested BonusData for each day. Every part is a read-only view
 * over private serialized fields, so nothing here writes them after the serializer fills them.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// home/index: the home screen: notices, login bonuses, banners, news and the user's values.
    /// </summary>
    public class HomeIndex : Command<HomeIndex.ResponseBody, HomeIndex.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private string background_image_name;
                /// <summary>
                /// Only an id is carried and this answer holds no other event details, while
                /// EventInfo takes such an id to fetch them.
                /// </summary>
                [SerializeField] private int event_id;
                [SerializeField] private int story_unread_count;
                [SerializeField] private bool is_news_added;
                /// <summary>
                /// A count only; no present entries are carried in this answer.
                /// </summary>
                [SerializeField] private int present_count;
                [SerializeField] private bool is_mission_flag;
                [SerializeField] private string gacha_notice_text;
                /// <summary>
                /// A separate flag beside normal_login_bonus; nothing here ties the two together,
                /// so the object can be read whatever the flag's value.
                /// </summary>
                [SerializeField] private bool has_normal_login_bonus;
                [SerializeField] private NormalLoginBonusData normal_login_bonus;
                [SerializeField] private SpecialLoginBonusData[] special_login_bonus_list;
                [SerializeField] private TotalBonusData[] total_bonus_list;
                [SerializeField] private CommonNews.NewsData[] news_list;
                /// <summary>
                /// Typed from ValdeNor.User rather than Common.UserData, unlike the answers of
                /// GachaList and GachaPlay.
                /// </summary>
                [SerializeField] private ValdeNor.User.UserActionValueData user_data;
                [SerializeField] private BannerData[] banner_list;
                [SerializeField] private ErrandStatusData errand_status;
                [SerializeField] private bool is_adrenaline_burst;
                [SerializeField] private VoiceMessageData[] voice_message_list;
                /// <summary>
                /// An id only; no team details are in this answer.
                /// </summary>
                [SerializeField] private int favorite_team_id;

                public string BackgroundImageName => this.background_image_name;
                public int EventId => this.event_id;
                public int StoryUnreadCount => this.story_unread_count;
                public bool IsNewsAdded => this.is_news_added;
                public int PresentCount => this.present_count;
                public bool IsMissionFlag => this.is_mission_flag;
                public string GachaNoticeText => this.gacha_notice_text;
                public bool HasNormalLoginBonus => this.has_normal_login_bonus;
                public NormalLoginBonusData NormalLoginBonus => this.normal_login_bonus;
                public SpecialLoginBonusData[] SpecialLoginBonusList => this.special_login_bonus_list;
                public TotalBonusData[] TotalBonusList => this.total_bonus_list;
                public CommonNews.NewsData[] NewsList => this.news_list;
                public ValdeNor.User.UserActionValueData UserData => this.user_data;
                public BannerData[] BannerList => this.banner_list;
                public ErrandStatusData ErrandStatus => this.errand_status;
                public bool IsAdrenalineBurst => this.is_adrenaline_burst;
                public VoiceMessageData[] VoiceMessageList => this.voice_message_list;
                public int FavoriteTeamId => this.favorite_team_id;

                /// <summary>
                /// A banner and where it leads.
                /// </summary>
                [Serializable]
                public class BannerData
                {
                    [SerializeField] private string banner_path;
                    /// <summary>
                    /// link_type is a raw int and link_name a string; how a link is followed is not
                    /// decided here.
                    /// </summary>
                    [SerializeField] private int link_type;
                    [SerializeField] private string link_name;
                    /// <summary>
                    /// A float, unlike the int times elsewhere in this answer; its unit is not
                    /// stated here.
                    /// </summary>
                    [SerializeField] private float display_time;

                    public string BannerPath => this.banner_path;
                    public int LinkType => this.link_type;
                    public string LinkName => this.link_name;
                    public float DisplayTime => this.display_time;
                }

                /// <summary>
                /// The errand's state and the seconds left.
                /// </summary>
                [Serializable]
                public class ErrandStatusData
                {
                    /// <summary>
                    /// A raw int code kept as sent; nothing here maps it to named states.
                    /// </summary>
                    [SerializeField] private int status_type;
                    /// <summary>
                    /// Uses the same key as ErrandExecution's answer, so both carry the remaining
                    /// time under one name.
                    /// </summary>
                    [SerializeField] private int remaining_time;

                    public int StatusType => this.status_type;
                    public int RemainingTime => this.remaining_time;
                }

                /// <summary>
                /// A day of a login bonus.
                /// </summary>
                [Serializable]
                public class BonusData
                {
                    /// <summary>
                    /// A raw int code for each day; nothing here maps it to named states.
                    /// </summary>
                    [SerializeField] private int get_status;
                    [SerializeField] private Common.RewardData reward;

                    public int GetStatus => this.get_status;
                    public Common.RewardData Reward => this.reward;
                }

                /// <summary>
                /// The month's login bonus.
                /// </summary>
                [Serializable]
                public class NormalLoginBonusData
                {
                    /// <summary>
                    /// An array of ints rather than a date; its layout is not checked or parsed
                    /// here.
                    /// </summary>
                    [SerializeField] private int[] year_month;
                    [SerializeField] private int character_id;
                    [SerializeField] private int voice_id;
                    /// <summary>
                    /// One BonusData per day, in the order the answer sends them.
                    /// </summary>
                    [SerializeField] private BonusData[] bonus_list;
                    /// <summary>
                    /// received_reward and tomorrow_reward are single rewards kept apart from
                    /// bonus_list, so they can be read without searching the list.
                    /// </summary>
                    [SerializeField] private Common.RewardData received_reward;
                    [SerializeField] private Common.RewardData tomorrow_reward;

                    public int[] YearMonth => this.year_month;
                    public int CharacterId => this.character_id;
                    public int VoiceId => this.voice_id;
                    public BonusData[] BonusList => this.bonus_list;
                    public Common.RewardData ReceivedReward => this.received_reward;
                    public Common.RewardData TomorrowReward => this.tomorrow_reward;
                }

                /// <summary>
                /// A special login bonus.
                /// </summary>
                [Serializable]
                public class SpecialLoginBonusData
                {
                    /// <summary>
                    /// An int id, while the home screen's own background is given by the string
                    /// background_image_name.
                    /// </summary>
                    [SerializeField] private int background_image_id;
                    /// <summary>
                    /// Reuses the same BonusData as the monthly bonus, so both kinds of login bonus
                    /// share one day format.
                    /// </summary>
                    [SerializeField] private BonusData[] bonus_list;
                    [SerializeField] private Common.RewardData received_reward;
                    [SerializeField] private Common.RewardData tomorrow_reward;

                    public int BackgroundImageId => this.background_image_id;
                    public BonusData[] BonusList => this.bonus_list;
                    public Common.RewardData ReceivedReward => this.received_reward;
                    public Common.RewardData TomorrowReward => this.tomorrow_reward;
                }

                /// <summary>
                /// A bonus for the total days of login.
                /// </summary>
                [Serializable]
                public class TotalBonusData
                {
                    /// <summary>
                    /// A count of days paired with one reward; the list is not sorted by it here.
                    /// </summary>
                    [SerializeField] private int total_day;
                    [SerializeField] private Common.RewardData reward;

                    public int TotalDay => this.total_day;
                    public Common.RewardData Reward => this.reward;
                }

                /// <summary>
                /// The voice a dancer of the home team says.
                /// </summary>
                [Serializable]
                public class VoiceMessageData
                {
                    /// <summary>
                    /// Each entry pairs a character with one voice id, like the character and voice
                    /// in NormalLoginBonusData.
                    /// </summary>
                    [SerializeField] private int character_id;
                    [SerializeField] private int voice_id;

                    public int CharacterId => this.character_id;
                    public int VoiceId => this.voice_id;
                }
            }
        }
    }
}

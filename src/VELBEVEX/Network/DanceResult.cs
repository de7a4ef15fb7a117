/*
 * Command that reports a finished dance battle. The constructor packs the team, music, judgement
 * counts, scores, combo and used killer tricks into a RequestBody for the base Command. The
 * response reports the outcome and rank, rank experience with per-rank thresholds, each card's new
 * level with values for the levels passed, soul link changes per character, and killer tricks
 * gained. It also carries four separate reward lists, an opened short story and user action
 * values.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// dance/result: records a dance battle and gives its rewards.
    /// </summary>
    public class DanceResult : Command<DanceResult.ResponseBody, DanceResult.ResponseBody.BasicData>
    {
        /// <summary>
        /// Values are forwarded unchanged; the constructor does not check that the judgement
        /// counts, score and combo agree with each other.
        /// </summary>
        public DanceResult(int teamId, int musicMasterId, int perfect, int great, int ok, int miss, int score, int rivalScore, int combo, string useKillerTrickList) : base(new RequestBody(teamId, musicMasterId, perfect, great, ok, miss, score, rivalScore, combo, useKillerTrickList))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int team_id;
            [SerializeField] private int music_master_id;
            /// <summary>
            /// perfect, great, ok and miss are four separate counts; nothing here sums them or
            /// checks them against the music.
            /// </summary>
            [SerializeField] private int perfect;
            [SerializeField] private int great;
            [SerializeField] private int ok;
            [SerializeField] private int miss;
            [SerializeField] private int score;
            /// <summary>
            /// rival_score is sent along with the user's own score. The outcome comes back in the
            /// response's winning_or_losing rather than being computed from these two here.
            /// </summary>
            [SerializeField] private int rival_score;
            [SerializeField] private int combo;
            /// <summary>
            /// The used killer tricks go out as one string, not an array, so the caller formats the
            /// list before constructing the command.
            /// </summary>
            [SerializeField] private string use_killer_trick_list;

            public RequestBody(int teamId, int musicMasterId, int perfect, int great, int ok, int miss, int score, int rivalScore, int combo, string useKillerTrickList)
            {
                this.team_id = teamId;
                this.music_master_id = musicMasterId;
                this.perfect = perfect;
                this.great = great;
                this.ok = ok;
                this.miss = miss;
                this.score = score;
                this.rival_score = rivalScore;
                this.combo = combo;
                this.use_killer_trick_list = useKillerTrickList;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private int score_rank;
                [SerializeField] private bool winning_or_losing;
                [SerializeField] private bool is_full_combo;
                [SerializeField] private int limit_boost_rate;
                /// <summary>
                /// get_rank_exp is the experience gained, and after_rank and after_rank_exp are the
                /// values afterwards; this type does not derive any of them from the others.
                /// </summary>
                [SerializeField] private int get_rank_exp;
                [SerializeField] private int after_rank;
                [SerializeField] private int after_rank_exp;
                [SerializeField] private RankExpData[] rank_exp_list;
                [SerializeField] private AfterCardData[] after_card_list;
                /// <summary>
                /// Soul link changes are grouped by character id, and each group holds its own list
                /// of targets.
                /// </summary>
                [SerializeField] private ResultSoulLinkData[] result_soul_link_list;
                [SerializeField] private Common.KillerTrickResultData[] killer_trick_result_list;
                /// <summary>
                /// The four reward lists share Common.RewardData but are kept apart by source, so
                /// code that shows every reward has to read each list.
                /// </summary>
                [SerializeField] private Common.RewardData[] main_story_reward_list;
                [SerializeField] private Common.RewardData[] result_item_list;
                [SerializeField] private Common.RewardData[] soul_link_reward_list;
                [SerializeField] private Common.RewardData[] mission_reward_list;
                /// <summary>
                /// short_story is a single object, not an array, so a result reports at most one
                /// short story.
                /// </summary>
                [SerializeField] private ShortStoryData short_story;
                /// <summary>
                /// user_action_info reuses a type from the ValdeNor.User namespace rather than a
                /// Network type.
                /// </summary>
                [SerializeField] private ValdeNor.User.UserActionValueData user_action_info;

                public int ScoreRank => this.score_rank;
                public bool WinningOrLosing => this.winning_or_losing;
                public bool IsFullCombo => this.is_full_combo;
                public int LimitBoostRate => this.limit_boost_rate;
                public int GetRankExp => this.get_rank_exp;
                public int AfterRank => this.after_rank;
                public int AfterRankExp => this.after_rank_exp;
                public RankExpData[] RankExpList => this.rank_exp_list;
                public AfterCardData[] AfterCardList => this.after_card_list;
                public ResultSoulLinkData[] ResultSoulLinkList => this.result_soul_link_list;
                public Common.KillerTrickResultData[] KillerTrickResultList => this.killer_trick_result_list;
                public Common.RewardData[] MainStoryRewardList => this.main_story_reward_list;
                public Common.RewardData[] ResultItemList => this.result_item_list;
                public Common.RewardData[] SoulLinkRewardList => this.soul_link_reward_list;
                public Common.RewardData[] MissionRewardList => this.mission_reward_list;
                public ShortStoryData ShortStory => this.short_story;
                public ValdeNor.User.UserActionValueData UserActionInfo => this.user_action_info;

                /// <summary>
                /// The experience a rank needs.
                /// </summary>
                [Serializable]
                public class RankExpData
                {
                    /// <summary>
                    /// Each entry pairs a rank with need_exp. Nothing here makes the array index
                    /// equal the rank, so a lookup for after_rank should match on the rank field.
                    /// </summary>
                    [SerializeField] private int rank;
                    [SerializeField] private int need_exp;

                    public int Rank => this.rank;
                    public int NeedExp => this.need_exp;
                }

                /// <summary>
                /// A card after the battle.
                /// </summary>
                [Serializable]
                public class AfterCardData
                {
                    [SerializeField] private int card_id;
                    [SerializeField] private int card_level;
                    [SerializeField] private int card_exp;
                    /// <summary>
                    /// There is one ResultCardParamsData per listed level, each with need_exp and
                    /// the three values at that level. A card that went from level 4 to 6 can
                    /// therefore show each step, but nothing here sorts the array.
                    /// </summary>
                    [SerializeField] private ResultCardParamsData[] result_card_params_list;

                    public int CardId => this.card_id;
                    public int CardLevel => this.card_level;
                    public int CardExp => this.card_exp;
                    public ResultCardParamsData[] ResultCardParamsList => this.result_card_params_list;

                    /// <summary>
                    /// The card's values at a level it passed.
                    /// </summary>
                    [Serializable]
                    public class ResultCardParamsData
                    {
                        /// <summary>
                        /// These values mirror SelectDancerData's active, stylish and elegant,
                        /// given here per level.
                        /// </summary>
                        [SerializeField] private int level;
                        [SerializeField] private int need_exp;
                        [SerializeField] private int active;
                        [SerializeField] private int stylish;
                        [SerializeField] private int elegant;

                        public int Level => this.level;
                        public int NeedExp => this.need_exp;
                        public int Active => this.active;
                        public int Stylish => this.stylish;
                        public int Elegant => this.elegant;
                    }
                }

                /// <summary>
                /// The soul links of a character after the battle.
                /// </summary>
                [Serializable]
                public class ResultSoulLinkData
                {
                    [SerializeField] private int character_id;
                    /// <summary>
                    /// The element type is the nested TargetSoulLinkData, which adds nothing to
                    /// Common.TargetSoulLinkData; inside ResultSoulLinkData the bare name resolves
                    /// to the nested type.
                    /// </summary>
                    [SerializeField] private TargetSoulLinkData[] target_soul_link_list;

                    public int CharacterId => this.character_id;
                    public TargetSoulLinkData[] TargetSoulLinkList => this.target_soul_link_list;

                    /// <summary>
                    /// A soul link after the battle.
                    /// </summary>
                    [Serializable]
                    public class TargetSoulLinkData : Common.TargetSoulLinkData
                    {
                    }
                }

                /// <summary>
                /// A short story the battle opened.
                /// </summary>
                [Serializable]
                public class ShortStoryData
                {
                    /// <summary>
                    /// The short story is identified by its own id plus a character id.
                    /// </summary>
                    [SerializeField] private int short_story_id;
                    [SerializeField] private int character_id;

                    public int ShortStoryId => this.short_story_id;
                    public int CharacterId => this.character_id;
                }
            }
        }
    }
}

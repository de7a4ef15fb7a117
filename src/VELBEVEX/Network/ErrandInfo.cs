/*
 * Describes the answer to errand/info, a call with no body of its own: the class declares no
 * constructor, so the implicit one calls the base's parameterless constructor. The answer holds
 * the characters involved and the errands on offer with their cost and time. It also holds the
 * outcome of the last errand, whose rewards, killer trick results and soul link results reuse the
 * shared Common types.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// errand/info: the errands and the result of the last one.
    /// </summary>
    public class ErrandInfo : Command<ErrandInfo.ResponseBody, ErrandInfo.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// An array of ids despite the singular key name; the field name must stay as
                /// written for Unity's serializer to line it up with the answer's key.
                /// </summary>
                [SerializeField] private int[] character_id;
                [SerializeField] private ErrandData[] errand_list;
                [SerializeField] private ErrandResultData errand_result;

                /// <summary>
                /// These properties return the stored arrays themselves, not copies, so changing an
                /// element changes this response's data.
                /// </summary>
                public int[] CharacterId => this.character_id;
                public ErrandData[] ErrandList => this.errand_list;
                public ErrandResultData ErrandResult => this.errand_result;

                /// <summary>
                /// An errand.
                /// </summary>
                [Serializable]
                public class ErrandData
                {
                    [SerializeField] private int errand_id;
                    [SerializeField] private string title;
                    [SerializeField] private int cost;
                    [SerializeField] private int time_required;

                    public int ErrandId => this.errand_id;
                    public string Title => this.title;
                    public int Cost => this.cost;
                    public int TimeRequired => this.time_required;
                }

                /// <summary>
                /// How the last errand went.
                /// </summary>
                [Serializable]
                public class ErrandResultData
                {
                    /// <summary>
                    /// A raw int code kept as sent; nothing here maps it to named outcomes.
                    /// </summary>
                    [SerializeField] private int success_type;
                    [SerializeField] private Common.RewardData[] reward_list;
                    /// <summary>
                    /// Held in its own array, separate from reward_list; the two are never merged
                    /// here.
                    /// </summary>
                    [SerializeField] private Common.RewardData[] soul_link_reward_list;
                    [SerializeField] private Common.KillerTrickResultData[] killer_trick_result_list;
                    /// <summary>
                    /// Each entry pairs a character id with that character's soul link state, held
                    /// in the shared Common.TargetSoulLinkData.
                    /// </summary>
                    [SerializeField] private SoulLinkResultData[] soul_link_result_list;

                    public int SuccessType => this.success_type;
                    public Common.RewardData[] RewardList => this.reward_list;
                    public Common.RewardData[] SoulLinkRewardList => this.soul_link_reward_list;
                    public Common.KillerTrickResultData[] KillerTrickResultList => this.killer_trick_result_list;
                    public SoulLinkResultData[] SoulLinkResultList => this.soul_link_result_list;
                }

                /// <summary>
                /// A soul link the errand grew.
                /// </summary>
                [Serializable]
                public class SoulLinkResultData
                {
                    [SerializeField] private int character_id;
                    [SerializeField] private Common.TargetSoulLinkData target_soul_link_info;

                    public int CharacterId => this.character_id;
                    public Common.TargetSoulLinkData TargetSoulLinkInfo => this.target_soul_link_info;
                }
            }
        }
    }
}

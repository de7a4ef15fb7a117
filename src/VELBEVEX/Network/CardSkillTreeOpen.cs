/*
 * API command that opens one panel of a card's skill tree. It sends card id, panel id and the
 * is_stardust flag, and its response exposes that panel's id and open type, the next panels, one
 * reward, the card's new values, other results, the open rate, the stardust items and the user
 * data.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// card/skill_tree_open: opens a panel of a card's skill tree.
    /// </summary>
    public class CardSkillTreeOpen : Command<CardSkillTreeOpen.ResponseBody, CardSkillTreeOpen.ResponseBody.BasicData>
    {
        /// <summary>
        /// Same arguments as CardSkillTreeBulkOpen, but the response describes one panel.
        /// </summary>
        public CardSkillTreeOpen(int cardId, int panelId, bool isStardust) : base(new RequestBody(cardId, panelId, isStardust))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// Serialized under their own names, so renaming a field changes the key.
            /// </summary>
            [SerializeField] private int card_id;
            [SerializeField] private int panel_id;
            [SerializeField] private bool is_stardust;

            public RequestBody(int cardId, int panelId, bool isStardust)
            {
                this.card_id = cardId;
                this.panel_id = panelId;
                this.is_stardust = isStardust;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The panel_id echoed back by the server.
                /// </summary>
                [SerializeField] private int panel_id;
                [SerializeField] private int open_type;
                [SerializeField] private CommonSkillTree.NextPanelData[] next_panel_list;
                /// <summary>
                /// A single reward here, where CardSkillTreeBulkOpen returns one per opened panel.
                /// </summary>
                [SerializeField] private PanelOpenRewardData panel_open_reward;
                [SerializeField] private CardResultData card_result;
                [SerializeField] private Common.KillerTrickResultData killer_trick_result;
                [SerializeField] private Common.CostumeResultData costume_result;
                [SerializeField] private int skill_tree_open_rate;
                [SerializeField] private Common.ItemData[] stardust_list;
                [SerializeField] private Common.UserData user_data;

                public int PanelId => this.panel_id;
                public int OpenType => this.open_type;
                public CommonSkillTree.NextPanelData[] NextPanelList => this.next_panel_list;
                public PanelOpenRewardData PanelOpenReward => this.panel_open_reward;
                public CardResultData CardResult => this.card_result;
                public Common.KillerTrickResultData KillerTrickResult => this.killer_trick_result;
                public Common.CostumeResultData CostumeResult => this.costume_result;
                public int SkillTreeOpenRate => this.skill_tree_open_rate;
                public Common.ItemData[] StardustList => this.stardust_list;
                public Common.UserData UserData => this.user_data;

                /// <summary>
                /// The reward of the panel.
                /// </summary>
                [Serializable]
                public class PanelOpenRewardData
                {
                    /// <summary>
                    /// No reward_value here, unlike the bulk command's reward.
                    /// </summary>
                    [SerializeField] private int reward_type;
                    [SerializeField] private string reward_name;

                    public int RewardType => this.reward_type;
                    public string RewardName => this.reward_name;
                }

                /// <summary>
                /// The card's values after the panel opened.
                /// </summary>
                [Serializable]
                public class CardResultData
                {
                    /// <summary>
                    /// The three values the card has after the panel opened.
                    /// </summary>
                    [SerializeField] private int active;
                    [SerializeField] private int stylish;
                    [SerializeField] private int elegant;

                    public int Active => this.active;
                    public int Stylish => this.stylish;
                    public int Elegant => this.elegant;
                }
            }
        }
    }
}

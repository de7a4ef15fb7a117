/*
 * API command that opens several skill tree panels of a card at once. The constructor packs card
 * id, panel id and the is_stardust flag into a RequestBody for the Command base, and the
 * response's BasicData exposes read-only what came back: the opened panels, the next panels, one
 * reward per opened panel, the card's new values, other results, the open rate, the stardust items
 * and the user data.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// card/skill_tree_bulk_open: opens a panel and the locked panels before it.
    /// </summary>
    public class CardSkillTreeBulkOpen : Command<CardSkillTreeBulkOpen.ResponseBody, CardSkillTreeBulkOpen.ResponseBody.BasicData>
    {
        /// <summary>
        /// The constructor only builds the request; what Command does with it is left to the base
        /// class.
        /// </summary>
        public CardSkillTreeBulkOpen(int cardId, int panelId, bool isStardust) : base(new RequestBody(cardId, panelId, isStardust))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// [SerializeField] makes Unity's serialization include these private fields under
            /// their own names, so the snake_case names act as the keys and renaming one changes
            /// what is sent.
            /// </summary>
            [SerializeField] private int card_id;
            [SerializeField] private int panel_id;
            /// <summary>
            /// The flag goes to the server as given; this class does not change behavior by it.
            /// </summary>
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
                /// A list per opened panel, where CardSkillTreeOpen returns fields for one panel
                /// only.
                /// </summary>
                [SerializeField] private CommonSkillTree.OpenPanelData[] open_panel_list;
                [SerializeField] private CommonSkillTree.NextPanelData[] next_panel_list;
                /// <summary>
                /// Rewards come back as a list here, while CardSkillTreeOpen returns a single
                /// reward.
                /// </summary>
                [SerializeField] private PanelOpenRewardData[] panel_open_reward_list;
                [SerializeField] private CardResultData card_result;
                [SerializeField] private Common.KillerTrickResultData killer_trick_result;
                [SerializeField] private Common.CostumeResultData costume_result;
                /// <summary>
                /// Sent as an int, with its scale set by the server.
                /// </summary>
                [SerializeField] private int skill_tree_open_rate;
                [SerializeField] private Common.ItemData[] stardust_list;
                [SerializeField] private Common.UserData user_data;

                /// <summary>
                /// Getters return the stored arrays themselves, so a caller that edits an element
                /// changes this response.
                /// </summary>
                public CommonSkillTree.OpenPanelData[] OpenPanelList => this.open_panel_list;
                public CommonSkillTree.NextPanelData[] NextPanelList => this.next_panel_list;
                public PanelOpenRewardData[] PanelOpenRewardList => this.panel_open_reward_list;
                public CardResultData CardResult => this.card_result;
                public Common.KillerTrickResultData KillerTrickResult => this.killer_trick_result;
                public Common.CostumeResultData CostumeResult => this.costume_result;
                public int SkillTreeOpenRate => this.skill_tree_open_rate;
                public Common.ItemData[] StardustList => this.stardust_list;
                public Common.UserData UserData => this.user_data;

                /// <summary>
                /// The reward of an opened panel.
                /// </summary>
                [Serializable]
                public class PanelOpenRewardData
                {
                    /// <summary>
                    /// Unlike CardSkillTreeOpen's reward, this one also carries reward_value.
                    /// </summary>
                    [SerializeField] private int reward_type;
                    [SerializeField] private string reward_name;
                    [SerializeField] private int reward_value;

                    public int RewardType => this.reward_type;
                    public string RewardName => this.reward_name;
                    public int RewardValue => this.reward_value;
                }

                /// <summary>
                /// The card's values after the panels opened.
                /// </summary>
                [Serializable]
                public class CardResultData
                {
                    /// <summary>
                    /// The three values the card has after the panels opened.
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

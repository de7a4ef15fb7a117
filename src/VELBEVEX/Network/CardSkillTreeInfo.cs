/*
 * API command that reads a card's skill tree. The constructor sends only the card id, and the
 * response exposes whether it is an event card, one entry per panel with what opening it needs,
 * and the stardust items the user holds.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// card/skill_tree_info: a card's skill tree and the user's stardust.
    /// </summary>
    public class CardSkillTreeInfo : Command<CardSkillTreeInfo.ResponseBody, CardSkillTreeInfo.ResponseBody.BasicData>
    {
        /// <summary>
        /// Only the card id goes to the server; panel choice belongs to the open commands.
        /// </summary>
        public CardSkillTreeInfo(int cardId) : base(new RequestBody(cardId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// Serialized under its own name, so the name is the key sent.
            /// </summary>
            [SerializeField] private int card_id;

            public RequestBody(int cardId)
            {
                this.card_id = cardId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Read-only fields filled from the response; nothing here changes them after that.
                /// </summary>
                [SerializeField] private bool is_event_card;
                [SerializeField] private SkillTreeData[] skill_tree_list;
                [SerializeField] private Common.ItemData[] stardust_list;

                public bool IsEventCard => this.is_event_card;
                public SkillTreeData[] SkillTreeList => this.skill_tree_list;
                public Common.ItemData[] StardustList => this.stardust_list;

                /// <summary>
                /// A panel of the tree and what opening it needs.
                /// </summary>
                [Serializable]
                public class SkillTreeData
                {
                    /// <summary>
                    /// This panel_id matches the one passed to CardSkillTreeOpen and
                    /// CardSkillTreeBulkOpen.
                    /// </summary>
                    [SerializeField] private int panel_id;
                    /// <summary>
                    /// open_type, open_level and need_star_value are kept as plain ints; how they
                    /// combine is decided elsewhere.
                    /// </summary>
                    [SerializeField] private int open_type;
                    [SerializeField] private int open_level;
                    [SerializeField] private int need_star_value;
                    [SerializeField] private CommonSkillTree.PanelData skill_tree_panel;
                    /// <summary>
                    /// Each panel carries its own list of NeedOpenData entries.
                    /// </summary>
                    [SerializeField] private CommonSkillTree.NeedOpenData[] skill_tree_need_open_list;

                    /// <summary>
                    /// Array getters return the stored arrays, not copies.
                    /// </summary>
                    public int PanelId => this.panel_id;
                    public int OpenType => this.open_type;
                    public int OpenLevel => this.open_level;
                    public int NeedStarValue => this.need_star_value;
                    public CommonSkillTree.PanelData SkillTreePanel => this.skill_tree_panel;
                    public CommonSkillTree.NeedOpenData[] SkillTreeNeedOpenList => this.skill_tree_need_open_list;
                }
            }
        }
    }
}

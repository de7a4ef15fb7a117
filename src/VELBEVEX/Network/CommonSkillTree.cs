using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// The skill tree shapes that several commands share.
    /// </summary>
    public static class CommonSkillTree
    {
        /// <summary>
        /// A panel's place on the tree and its reward.
        /// </summary>
        [Serializable]
        public class PanelData
        {
            [SerializeField] private int pos_x;
            [SerializeField] private int pos_y;
            [SerializeField] private int prev_panel_id;
            [SerializeField] private int reward_type;
            [SerializeField] private int reward_value;
            [SerializeField] private string reward_name;
            [SerializeField] private int story_type;
            [SerializeField] private int story_number;

            public int PosX => this.pos_x;
            public int PosY => this.pos_y;
            public int PrevPanelId => this.prev_panel_id;
            public int RewardType => this.reward_type;
            public int RewardValue => this.reward_value;
            public string RewardName => this.reward_name;
            public int StoryType => this.story_type;
            public int StoryNumber => this.story_number;
        }

        /// <summary>
        /// An item an unlock needs, and how many.
        /// </summary>
        [Serializable]
        public class NeedOpenData
        {
            [SerializeField] private int item_id;
            [SerializeField] private int need_value;

            public int ItemId => this.item_id;
            public int NeedValue => this.need_value;
        }

        /// <summary>
        /// A panel opened and its new state.
        /// </summary>
        [Serializable]
        public class OpenPanelData
        {
            [SerializeField] private int panel_id;
            [SerializeField] private int open_type;

            public int PanelId => this.panel_id;
            public int OpenType => this.open_type;
        }

        /// <summary>
        /// A panel next to an opened one and its new state.
        /// </summary>
        [Serializable]
        public class NextPanelData
        {
            [SerializeField] private int next_panel_id;
            [SerializeField] private int next_open_type;

            public int NextPanelId => this.next_panel_id;
            public int NextOpenType => this.next_open_type;
        }
    }
}

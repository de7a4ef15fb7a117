using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A team of the user: its name and dancers in position order.
    /// </summary>
    [Serializable]
    public class TeamData
    {
        [SerializeField] private int team_id;
        [SerializeField] private string team_name;
        [SerializeField] private DancerData[] dancer_list;

        public int TeamId => this.team_id;
        public string TeamName => this.team_name;
        public DancerData[] DancerList => this.dancer_list;

        /// <summary>
        /// A dancer of the team.
        /// </summary>
        [Serializable]
        public class DancerData
        {
            [SerializeField] private int card_id;
            [SerializeField] private int costume_id;
            [SerializeField] private int killer_trick_id;
            [SerializeField] private bool is_illust_changed;

            public int CardId => this.card_id;
            public int CostumeId => this.costume_id;
            public int KillerTrickId => this.killer_trick_id;
            public bool IsIllustChanged => this.is_illust_changed;
        }
    }
}

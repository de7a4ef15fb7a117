using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A soul link after it grew, with the experience table of its levels.
    /// </summary>
    [Serializable]
    public class TargetSoulLinkData
    {
        [SerializeField] private int target_id;
        [SerializeField] private int after_soul_link_level;
        [SerializeField] private int after_soul_link_exp;
        [SerializeField] private SoulLinkTableData[] soul_link_table_list;

        public int TargetId => this.target_id;
        public int AfterSoulLinkLevel => this.after_soul_link_level;
        public int AfterSoulLinkExp => this.after_soul_link_exp;
        public SoulLinkTableData[] SoulLinkTableList => this.soul_link_table_list;

        /// <summary>
        /// The experience a soul link level needs.
        /// </summary>
        [Serializable]
        public class SoulLinkTableData
        {
            [SerializeField] private int soul_link_level;
            [SerializeField] private int need_exp;

            public int SoulLinkLevel => this.soul_link_level;
            public int NeedExp => this.need_exp;
        }
    }
}

/*
 * Holds a limit boost's count and gauge value from before and after a draw or present, set only by
 * serialization and exposed through read-only getters.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// The limit boost before and after a draw or a present.
    /// </summary>
    [Serializable]
    public class LimitBoostData
    {
        /// <summary>
        /// The snake_case names are the JSON keys of the answer, so renaming a field stops it from
        /// being filled.
        /// </summary>
        [SerializeField] private int before_boost_num;
        [SerializeField] private int before_boost_gauge_value;
        [SerializeField] private int after_boost_num;
        [SerializeField] private int after_boost_gauge_value;

        public int BeforeBoostNum => this.before_boost_num;
        public int BeforeBoostGaugeValue => this.before_boost_gauge_value;
        public int AfterBoostNum => this.after_boost_num;
        public int AfterBoostGaugeValue => this.after_boost_gauge_value;
    }
}

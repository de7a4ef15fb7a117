using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// The user's stars after a request that spent or gave some.
    /// </summary>
    [Serializable]
    public class UserData
    {
        [SerializeField] private int free_star_value;
        [SerializeField] private int paid_star_value;

        public int FreeStarValue => this.free_star_value;
        public int PaidStarValue => this.paid_star_value;
    }
}

/*
 * Serialized killer trick record. The class is not sealed, and the rival killer trick record in
 * dance/play inherits these five fields from it.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A killer trick of a character.
    /// </summary>
    [Serializable]
    public class KillerTrickData
    {
        [SerializeField] private int killer_trick_id;
        [SerializeField] private string killer_trick_name;
        [SerializeField] private string killer_trick_description;
        /// <summary>
        /// IsLong and IsTrio just return these stored flags; nothing here derives them.
        /// </summary>
        [SerializeField] private bool is_long;
        [SerializeField] private bool is_trio;

        public int KillerTrickId => this.killer_trick_id;
        public string KillerTrickName => this.killer_trick_name;
        public string KillerTrickDescription => this.killer_trick_description;
        public bool IsLong => this.is_long;
        public bool IsTrio => this.is_trio;
    }
}

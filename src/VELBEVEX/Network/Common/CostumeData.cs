/*
 * Serializable costume record with id, name and description, exposed through read-only getters.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.Common
{
    /// <summary>
    /// A costume of a character.
    /// </summary>
    [Serializable]
    public class CostumeData
    {
        /// <summary>
        /// Serialized under their own names, so each field name is the key read.
        /// </summary>
        [SerializeField] private int costume_id;
        [SerializeField] private string costume_name;
        [SerializeField] private string costume_description;

        public int CostumeId => this.costume_id;
        public string CostumeName => this.costume_name;
        public string CostumeDescription => this.costume_description;
    }
}

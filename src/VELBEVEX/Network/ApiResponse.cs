using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// An answer: the envelope of ResponseBodyBase with its data block.
    /// </summary>
    [Serializable]
    public class ApiResponse<TData> : CommandBase.ResponseBodyBase where TData : CommandBase.ResponseDataBase, new()
    {
        [SerializeField] private TData data = new TData();

        public override CommandBase.ResponseDataBase Data
        {
            get { return this.data; }
            protected set { this.data = (TData)value; }
        }
    }
}

using System;
using UniRx;

namespace VELBEVEX.Network
{
    /// <summary>
    /// Asks for the items a dance may use.
    /// </summary>
    public class DanceItemInfoApi
    {
        /// <summary>
        /// Sends DanceItemInfo and hands its answer to the callback.
        /// </summary>
        public IDisposable RequestApi(Action<DanceItemInfo> callback)
        {
            return new DanceItemInfo().OnRequestAsObservable().Subscribe(callback);
        }
    }
}

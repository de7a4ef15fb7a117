/*
 * Serializable ReactiveProperty of TapState, so a tap state can be shown and saved as a field.
 */
using System;
using UniRx;

namespace Game.TapTrigger
{
    /// <summary>
    /// タップの状態のReactiveProperty
    /// </summary>
    [Serializable]
    public class TapStateRP : ReactiveProperty<TapState>
    {
        public TapStateRP() { }
        public TapStateRP(TapState initialValue) : base(initialValue) { }
    }
}

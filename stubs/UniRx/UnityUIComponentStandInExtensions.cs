// Stand-in for UniRx's UnityUIComponentExtensions (UniRx is not on NuGet), renamed: the game's own UniRx.UnityUIComponentExtensions holds its additions.
using System;
using UnityEngine.UI;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentStandInExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return button.onClick.AsObservable();
        }

        /// <summary>The toggle's isOn at once, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return RxObservable.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                return toggle.onValueChanged.AsObservable().Subscribe(observer);
            });
        }
    }
}

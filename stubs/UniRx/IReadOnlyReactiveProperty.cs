// Stand-in for UniRx's IReadOnlyReactiveProperty<T> (UniRx is not on NuGet): a value to read and observe, sent first on subscribe.
using System;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }
}

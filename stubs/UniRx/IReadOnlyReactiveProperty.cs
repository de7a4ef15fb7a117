// Stand-in for UniRx's IReadOnlyReactiveProperty<T> (UniRx is not on NuGet): a value that can be
// read and observed, each subscriber first getting the current value.
using System;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }
}
